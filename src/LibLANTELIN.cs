using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

public static class LibLANTELIN
{
    /// <summary>
    /// One buffer is reused by every getSensorData call, so no array is allocated each frame.
    /// </summary>
    private static readonly float[] m_sensorData = new float[2];

    #region DLL Import
    //----------------------------------------------------------------------

    /// <summary>
    /// Specifies a callback method that will receive log messages in the C# environment.
    /// </summary>
    /// <param name="logDelegate">The callback delegate.</param>
    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void setLogCallback(LogDelegate logDelegate);

    /// <summary>
    /// Initializes the SDK environment.
    /// </summary>
    /// <param name="xmlSettings">Assembles the settings document in memory and provides it to the sensor manager upon initialization.</param>
    /// <param name="eventDelegate">The event dispatcher.</param>
    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void init(string xmlSettings, EventDispatchDelegate eventDelegate);

    /// <summary>
    /// Scans for hardware devices.
    /// </summary>
    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl)]
    public static extern void scan();

    /// <summary>
    /// Attempts to connect to the specified sensor device.
    /// </summary>
    /// <param name="sensorId">The device to connect.</param>
    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void connectSensor(string sensorId);

    /// <summary>
    /// Disconnects from the currently connected sensor device.
    /// </summary>
    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl)]
    public static extern void disconnectSensor();

    /// <summary>
    /// Performs a calibration of the currently connected sensor device.
    /// </summary>
    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl)]
    public static extern void calibrate();

    /// <summary>
    /// Queries whether a sensor device is currently connected.
    /// </summary>
    /// <returns>True if a sensor device is connected, false otherwise.</returns>
    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool isConnected();

    /// <summary>
    /// Queries the sensor data from the currently connected sensor device.
    /// </summary>
    /// <param name="outData">The processed sensor data array with bounds [-1.0, 1.0] or null if no sensor device is connected.</param>
    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl)]
    private static extern void getSensorData([In, Out] float[] outData);

    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr getLanguage();

    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl)]
    public static extern void printLog(int level, string message);

    [DllImport("libLANTELIN", CallingConvention = CallingConvention.Cdecl)]
    public static extern void finalize();

    //----------------------------------------------------------------------
    #endregion

    //----------------------------------------------------------------------

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private delegate void EventDispatchDelegate(string status, string message);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private delegate void LogDelegate(int level, string message);

    ///
    /// Callback Delegates
    /// 
    /// <summary>
    /// Definition of the set-value event handler. Set-value events will trigger
    /// a call to either the IEchoListener.setInt or IEchoListener.setString methods
    /// that were registered with this sensor during its creation.
    /// </summary>
    /// <param name="param">The name/label of the value to set</param>
    /// <param name="value">The int or float/fixed value (float/fixed values will be converted to float)</param>
    public delegate void SetValueEventDelegate(string param, object value);

    /// <summary>
    /// Definition of the state-change event handler. State-change events will trigger
    /// a call to either LANTELINGestureController.onSensorDevice or LANTELINGestureController.onSensorDeviceError
    /// methods that were registered with this sensor during its creation.
    /// This event can only be called from the main thread!
    /// </summary>
    /// <param name="sensorType">The type of the sensor notification</param>
    /// <param name="state">The state of the sensor notification</param>
    /// <param name="message">The human-readable message of the notification in the selected language (e.g. "connected" or comma-separated list of sensor devices)</param>
    public delegate void SensorStateEventDelegate(string sensorType, string state, string message);

    /// <summary>
    /// Definition of the goto event handler. Goto events will trigger
    /// a call to the LANTELINGestureController.gotoLabel method that was registered
    /// with this sensor during its creation.
    /// </summary>
    /// <param name="label">The label of the goto event</param>
    public delegate void GotoEventDelegate(string label);

    /// <summary>
    /// Definition of the found-sensor event handler. This event is called once for each sensor device
    /// that was found during a previous call to scan(). Found-sensor events can only
    /// occur after a scan and before the sensor is connected.
    /// This event can only be called from the main thread!
    /// </summary>
    /// <param name="device">The found sensor device</param>
    public delegate void SensorFoundEventDelegate(LANTELINDevice device);

    // list of delegate instances
    public static SetValueEventDelegate    SetValueEventHandler;
    public static SensorStateEventDelegate SensorStateEventHandler;
    public static GotoEventDelegate        GotoEventHandler;
    public static SensorFoundEventDelegate SensorFoundEventHandler;

    // native code keeps these delegates, so they must not be collected
    private static readonly LogDelegate _logDelegate = LogCallback;
    private static readonly EventDispatchDelegate _eventDelegate = OnLANTELINEvent;

    [MonoPInvokeCallback(typeof(LogDelegate))]
    private static void LogCallback(int level, string message)
    {
        // Native code may call from any thread, so logging is queued onto the main thread. The
        // level argument is ignored.
        UnityMainThreadDispatcher.Enqueue(() => {
            Debug.Log(message);
        });
    }

    /// <summary>
    /// Runs on first use of this class, so the log callback is registered before any other SDK call
    /// made through it.
    /// </summary>
    static LibLANTELIN()
    {
        setLogCallback(_logDelegate);
    }

    public static void init()
    {
        init(Settings.XmlString, _eventDelegate);
    }

    public static void activate()
    {
    }

    public static void deactivate()
    {
    }

    public static string getSystemLanguage()
    {
        // Copies the native ANSI string into a managed string.
        return Marshal.PtrToStringAnsi(getLanguage());
    }

    /// <summary>
    /// Callback method from the LANTELIN SDK indicating an event status and its message.
    /// </summary>
    /// <param name="status">The status of the event.</param>
    /// <param name="message">The message associated with the event.</param>
    [MonoPInvokeCallback(typeof(EventDispatchDelegate))]
    private static void OnLANTELINEvent(string status, string message)
    {
        // All parsing runs inside the queued action, on the main thread. The message splits at its
        // first ':'. idx > 0 requires a non-empty name, so ":5" is treated as having no name.
        UnityMainThreadDispatcher.Enqueue(() => {
            int idx = message.IndexOf(":");
            string param = (idx > 0) ? message.Substring(0, idx) : "";
            string value = (idx > 0) ? message.Substring(idx + 1) : "";

            if (status == "isInitialized")
            {
                // not used
            }
            else if (status == "setFixed" && idx > 0)
            {
                if (SetValueEventHandler != null)
                {
                    int iv; int.TryParse(value, out iv);
                    // Fixed values arrive scaled by 100: "speed:150" gives 1.5f. Unparseable text
                    // gives 0.
                    SetValueEventHandler(param, 0.01f * iv);
                }
            }
            else if (status == "setInt" && idx > 0)
            {
                if (SetValueEventHandler != null)
                {
                    int iv; int.TryParse(value, out iv);
                    SetValueEventHandler(param, iv);
                }
            }
            else if (status == "setString" && idx > 0)
            {
                if (param == "SENSOR_state")
                {
                    if (SensorStateEventHandler != null)
                    {
                        // Expects "type:state:message", split at the first two colons only, so the
                        // message part may contain colons. Without a second colon the event is
                        // dropped.
                        idx = value.IndexOf(":");
                        int idx2 = (idx >= 0) ? value.IndexOf(":", idx+1) : -1;
                        if (idx2 > idx)
                            SensorStateEventHandler(value.Substring(0, idx), value.Substring(idx+1, idx2-idx-1), value.Substring(idx2+1));
                    }
                }
                else if (SetValueEventHandler != null)
                {
                    SetValueEventHandler(param, value);
                }
            }
            else if (status == "goto")
            {
                // Goto uses the whole message, not the name/value split.
                if (message == "@EXIT_APP")
                {
                    // request from SDK to close application
                    Application.Quit();
                }
                else if (GotoEventHandler != null)
                {
                    GotoEventHandler(message);
                }
            }
            else if (status == "foundSensor")
            {
                // Expects "vendor:device:version:name" after the sensor type. Extra fields are
                // joined back into the name so identifiers containing colons survive:
                // "1:2:3:AA:BB" gives name "AA:BB". Fewer than four fields drops the event.
                // Unparseable numbers become 0.
                string[] devinfo = value.Split(':');
                if (SensorFoundEventHandler != null && devinfo.Length >= 4)
                {
                    uint vendorId, deviceId; uint.TryParse(devinfo[0], out vendorId);
                    uint.TryParse(devinfo[1], out deviceId);
                    uint version; uint.TryParse(devinfo[2], out version);
                    string name = devinfo[3];

                    for (idx = 4; idx < devinfo.Length; ++idx)
                        name += ":" + devinfo[idx];
                    SensorFoundEventHandler(new LANTELINDevice(param, name, vendorId, deviceId, version));
                }
            }
        });
    }


#region libLANTELIN facade
    
    public static void getSensorData(ref Vector2 pos)
    {
        getSensorData(m_sensorData);
        // Y is negated, so the sensor's Y axis points the other way in Unity coordinates.
        pos.Set(m_sensorData[0], -m_sensorData[1]); // inverted Y
    }
#endregion
}
