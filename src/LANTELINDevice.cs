/*
 * Describes one sensor device by its type, identifier, vendor, device kind and version, and
 * derives a display name and a short id from them.
 */
using System;
/// <summary>
/// This class represents sensor device tags and identifiers.
/// </summary>
public class LANTELINDevice
{
    public const uint VENDOR_UNKNOWN = 999999;
    public const uint VENDOR_LANTELIN  = 0;
    public const uint VENDOR_CALROVO = 1;
    public const uint VENDOR_DORMELIA  = 2;

    public const uint DEVICE_DISC      = 1;
    public const uint DEVICE_BALL      = 2;
    public const uint DEVICE_CUSHION   = 3;
    public const uint DEVICE_FITDISC   = 4;

    public LANTELINDevice(string sensorType, string identifier, uint vendorId, uint deviceId, uint version)
    {
        this.sensorType = sensorType;
        this.identifier = identifier;
        this.vendorId = vendorId;
        this.deviceId = deviceId;
        this.version = version;
    }

    public readonly string sensorType;
    public readonly string identifier;
    public readonly uint   vendorId;
    public readonly uint   deviceId;
    public readonly uint   version;

    /// <summary>
    /// The device kind picks the base name, with different names for VENDOR_CALROVO. Any unlisted
    /// kind, DEVICE_DISC included, becomes "Challenge Disc". Any vendor other than the two named in
    /// the second switch, VENDOR_UNKNOWN included, gets the LANTELIN prefix.
    /// </summary>
    public string deviceName
    {
        get
        {
            string name;
            switch (deviceId)
            {
                case DEVICE_BALL: name = (vendorId == VENDOR_CALROVO ? "Powerball" : "Sit Ball"); break;
                case DEVICE_CUSHION: name = (vendorId == VENDOR_CALROVO ? "Dynair" : "Cushion"); break;
                case DEVICE_FITDISC: name = (vendorId == VENDOR_CALROVO ? "Balance Board" : "Fit Disc"); break;
                default: name = "Challenge Disc"; break;
            }
            switch (vendorId)
            {
                case VENDOR_CALROVO: return "CALROVO " + name;
                case VENDOR_DORMELIA: return "DORMELIA " + name;
                default: return "LANTELIN " + name;
            }
        }
    }

    /// <summary>
    /// Returns identifier unchanged when it equals sensorType. Otherwise '-' and ':' are removed
    /// and only the last 10 characters are kept, upper-cased: sensorType "S" with
    /// "aa:bb:cc:dd:ee:ff" gives "S-BBCCDDEEFF".
    /// </summary>
    public string shortDeviceId
    {
        get
        {
            if (sensorType == identifier)
                return identifier;
            string tname = identifier.Replace("-", "").Replace(":", "");
            int sname = tname.Length;
            if (sname > 10)
                tname = tname.Remove(0, sname - 10);
            return sensorType + "-" + tname.ToUpper();
        }
    }
}
