/*
 * Maps a colour role and a vendor id to a colour from a fixed table with one row per vendor.
 * Get(VColor) takes the vendor from the engine's current device and falls back to the default
 * vendor id, and Get(uint, VColor) picks the row. The scheme method hands its flag back unchanged.
 */
using UnityEngine;

/// <summary>
/// The colours of each vendor's look. The current device's vendor selects the table;
/// an unknown vendor gets the LANTELIN colours.
/// </summary>
public static class VendorColor
{
    /// <summary>
    /// Each value's number is its column in every row, so this order and the fifteen entries per
    /// row must stay in step.
    /// </summary>
    public enum VColor
    {
        White,
        Red,
        Green,
        Good,
        Neutral,
        Bad,
        Normal,
        Down,
        GhostDown,
        Icon,
        Text,
        YellowBtn,
        PurpleRing,
        PurpleDark,
        PurpleLite
    }

    // one row per vendor (LANTELIN, CALROVO, DORMELIA), one colour per VColor
    private static readonly Color32[][] _colors =
    {
        new Color32[]
        {
            new Color32(255, 255, 255, 255), new Color32(204, 0, 0, 255), new Color32(0, 153, 0, 255),
            new Color32(76, 175, 80, 255), new Color32(255, 193, 7, 255), new Color32(229, 57, 53, 255),
            new Color32(111, 45, 145, 255), new Color32(74, 20, 100, 255), new Color32(210, 190, 225, 255),
            new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(250, 210, 50, 255),
            new Color32(150, 80, 190, 255), new Color32(60, 25, 85, 255), new Color32(190, 150, 215, 255)
        },
        new Color32[]
        {
            new Color32(255, 255, 255, 255), new Color32(204, 0, 0, 255), new Color32(0, 153, 0, 255),
            new Color32(0, 150, 136, 255), new Color32(255, 152, 0, 255), new Color32(211, 47, 47, 255),
            new Color32(0, 94, 170, 255), new Color32(0, 60, 110, 255), new Color32(180, 210, 235, 255),
            new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(120, 190, 230, 255),
            new Color32(0, 120, 200, 255), new Color32(0, 40, 80, 255), new Color32(130, 180, 225, 255)
        },
        new Color32[]
        {
            new Color32(255, 255, 255, 255), new Color32(204, 0, 0, 255), new Color32(0, 153, 0, 255),
            new Color32(104, 159, 56, 255), new Color32(251, 192, 45, 255), new Color32(198, 40, 40, 255),
            new Color32(46, 125, 50, 255), new Color32(27, 94, 32, 255), new Color32(200, 230, 201, 255),
            new Color32(255, 255, 255, 255), new Color32(33, 33, 33, 255), new Color32(220, 230, 120, 255),
            new Color32(67, 160, 71, 255), new Color32(20, 70, 25, 255), new Color32(165, 214, 167, 255)
        }
    };

    public static Color Get(VColor color)
    {
        var device = GameEngine.HasInstance ? GameEngine.Instance.device : null;
        // Both no engine instance and an engine without a device end at the fallback vendor id.
        return Get(device?.vendorId ?? LANTELINDevice.VENDOR_LANTELIN, color);
    }

    public static Color Get(uint vendor, VColor color)
    {
        // The vendor id is the row index, and any id of 3 or more, past the three rows, uses the
        // fallback vendor's row: vendor 1 gives the second row, while vendor 7 gives the fallback
        // row.
        return _colors[vendor < _colors.Length ? vendor : LANTELINDevice.VENDOR_LANTELIN][(int)color];
    }

    /// <summary>
    /// Whether a control uses the LANTELIN colours instead of the vendor's.
    /// </summary>
    public static bool UseLANTELINScheme(bool LANTELINAsDefault)
    {
        // Returns the flag as passed, so the caller's default alone decides.
        return LANTELINAsDefault;
    }
}
