/*
 * First screen: scans for sensors through LibLANTELIN, lists each new one in a dropdown, and lets
 * the user start with the selected sensor or in simulation mode. OnScreenInit initialises the
 * library once. Every OnScreenShow clears the device list, subscribes to sensor-found events and
 * starts a scan, and OnScreenHide unsubscribes. The simulate toggle swaps in a demo device and
 * forces debug mode. The start button leads to LoadGame when simulating, or to InitStart with the
 * chosen real sensor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InitScreen : ScreenBase
{
	public Text labelWakeup;
	public Text3Dots labelAction;
    public Text labelInfo;
    public Dropdown dropdownSensor;
    public Button buttonStart;

    public GameObject debugPanel;

    public Toggle checkboxDebug;
    public Toggle toggleSimulate;

    /// <summary>
    /// Found sensors, kept in the same order as the dropdown options so that a dropdown index
    /// selects the matching device.
    /// </summary>
    private List<LANTELINDevice> m_devices;

    public override bool SupportsState(GameEngine.State state)
	{
		return state == GameEngine.State.Init;
	}

    void Awake()
    {
        // Runs the full first-show path (engine lookup, OnScreenInit, OnScreenShow) as soon as the
        // object wakes, without waiting for a state change.
        UpdateState(GameEngine.State.Init);
    }

	protected override void OnScreenInit()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		m_devices = new List<LANTELINDevice>();
        debugPanel.SetActive(Settings.showDebugPanel);
        OnSetSimulationMode(toggleSimulate.isOn);
        LibLANTELIN.init();
	}

	protected override void OnScreenShow()
	{
        engine.device = null;
        engine.state = GameEngine.State.Init;
        m_devices = new List<LANTELINDevice>();
        dropdownSensor.ClearOptions();
        labelAction.animate = true;
        buttonStart.interactable = false;
        OnSetSimulationMode(toggleSimulate.isOn);

		LibLANTELIN.SensorFoundEventHandler += OnSensorFound;
		LibLANTELIN.scan();
	}

	protected override void OnScreenHide()
	{
        LibLANTELIN.SensorFoundEventHandler -= OnSensorFound;
    }

    public void OnSetSimulationMode(bool simulate)
    {
        labelWakeup.gameObject.SetActive(!simulate);
        labelAction.gameObject.SetActive(!simulate);
        dropdownSensor.gameObject.SetActive(!simulate);
        checkboxDebug.interactable = !simulate;
        // Start is allowed in simulation, or once at least one sensor has been found.
        buttonStart.interactable = simulate || m_devices.Count > 0;

        var device = simulate ? new LANTELINDevice("demo", "demo-0001", LANTELINDevice.VENDOR_LANTELIN, LANTELINDevice.DEVICE_DISC, 1u) : null;
        labelInfo.text = device != null ? device.deviceName + " | " + device.shortDeviceId : "";
        engine.device = device;
        engine.simulate = simulate;
        // Simulation always runs in debug mode; otherwise the debug checkbox decides.
        if (simulate)
            engine.debugMode = true;
        else
            engine.debugMode = checkboxDebug.isOn;
    }

    public void OnSetDebugMode(bool debug)
    {
        engine.debugMode = debug;
    }

    void OnSensorFound(LANTELINDevice device)
    {
        // Repeated reports of the same identifier are ignored, which keeps m_devices and the
        // dropdown options matched one to one.
        if (m_devices.Exists(d => d.identifier == device.identifier))
            return;

        m_devices.Add(device);
        string sensorName = device.deviceName + " | " + device.shortDeviceId;
        print("device found: " + sensorName);
        dropdownSensor.AddOptions(new List<string>() { sensorName });
        // Selects the sensor found most recently.
        dropdownSensor.value = dropdownSensor.options.Count - 1;
        buttonStart.interactable = true;
    }

    public void OnStartClicked()
    {
        if (engine.simulate)
        {
            // No sensor is used in simulation, so the library is shut down before loading.
            LibLANTELIN.finalize();
            engine.state = GameEngine.State.LoadGame;
        }
        else
        {
            int index = dropdownSensor.value;

            // Guards against a dropdown value that indexes no device, such as when nothing has
            // been found.
            if (index >= 0 && index < m_devices.Count)
            {
                // Stops listing new sensors once one has been chosen.
                LibLANTELIN.SensorFoundEventHandler -= OnSensorFound;
                engine.device = m_devices[index];
                engine.state = GameEngine.State.InitStart;
            }
        }
    }
}
