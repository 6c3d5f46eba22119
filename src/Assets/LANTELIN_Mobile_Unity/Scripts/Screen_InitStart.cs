/*
 * Connects to the chosen sensor and guides calibration before the game loads. OnScreenShow resets
 * the UI, subscribes to value events, starts the connection, and schedules delayed hints that
 * appear only if nothing has happened yet. A LANTELIN_connected value enables the start button and
 * shows a calibration hint for the device type. Pressing start calls calibrate and waits for a
 * START frame event, which switches to LoadGame. The back button disconnects and returns to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class InitStartScreen : ScreenBase
{
	public Battery battery;
	public SmartLocalization.Editor.LocalizedText textCalib;
	public SmartLocalization.Editor.LocalizedText textCalibStart;
	public SmartLocalization.Editor.LocalizedText labelAction;

	/// <summary>
	/// Dots animation on labelAction; SetActionText runs it only while the action text is
	/// non-empty.
	/// </summary>
	private Text3Dots m_labelActionAnim;

	public Slider progressBar;
    public Button buttonBack;
    public Button buttonStart;

    public override bool SupportsState(GameEngine.State state)
	{
		return state == GameEngine.State.InitStart;
	}

	protected override void OnScreenInit()
	{
		m_labelActionAnim = labelAction.GetComponent<Text3Dots>();
		buttonBack.onClick.AddListener(() => {
			LibLANTELIN.disconnectSensor();
			engine.state = GameEngine.State.Init;
		});
        buttonStart.onClick.AddListener(OnStartClicked);
    }

	protected override void OnScreenShow()
	{
		battery.ResetLevel();
		textCalib.SetLocalizedKey("");
		textCalibStart.SetLocalizedKey("");
		SetActionText("");
        buttonStart.interactable = false;
        progressBar.value = 0f;

		// Without a device no connection is attempted, so the start button stays disabled.
		if (engine.device != null)
		{
			LibLANTELIN.SetValueEventHandler += OnSetValue;
			LibLANTELIN.connectSensor(engine.device.identifier);
		}

		// The searching text comes after 1 s and the wake-up hint after 4 s; each is skipped if a
		// connection or an earlier text already replaced it.
		Invoke("ShowSearchText", 1f);
		Invoke("ShowTapText", 4f);
	}

	void ShowSearchText()
	{
		if (!buttonStart.interactable && labelAction.localizedKey == "")
			SetActionText("INIT.searching");
	}

	void ShowTapText()
	{
		if (!buttonStart.interactable && textCalib.localizedKey == "")
			textCalibStart.SetLocalizedKey("INIT.wakeup");
    }

	protected override void OnScreenHide()
	{
		LibLANTELIN.SetValueEventHandler -= OnSetValue;
		LibLANTELIN.GotoEventHandler -= OnGotoFrame;
	}

	void OnStartClicked()
	{
		textCalibStart.SetLocalizedKey("");
		SetActionText("INIT.starting");
        buttonStart.interactable = false;

        LibLANTELIN.GotoEventHandler += OnGotoFrame;
		LibLANTELIN.calibrate();
	}

	void OnSetValue(string param, object value)
	{
		// The value is read as a nullable int, so a missing or non-int value counts as not
		// connected.
		if (param == "LANTELIN_connected" && ((value as int?) ?? 0) != 0)
		{
			uint deviceId = engine.device?.deviceId ?? 0x00;
			// Ball and cushion share one calibration hint; any other device, or none, gets the
			// disc hint.
			textCalib.SetLocalizedKey(deviceId == LANTELINDevice.DEVICE_BALL || deviceId == LANTELINDevice.DEVICE_CUSHION ? "INIT.calibrateBall" : "INIT.calibrateDisc");
			textCalibStart.SetLocalizedKey("INIT.pressStart");
			SetActionText("");
			buttonStart.interactable = true;
		}
		else if (param == "LANTELIN_startProgress")
		{
			// A value that is not a float resets the bar to 0.
			progressBar.value = (value as float?) ?? 0f;
		}
	}

	void OnGotoFrame(string label)
	{
		if (label == "START")
		{
			// Both handlers are removed before the state change so later library events no longer
			// act on this screen.
			LibLANTELIN.SetValueEventHandler -= OnSetValue;
			LibLANTELIN.GotoEventHandler -= OnGotoFrame;
			engine.state = GameEngine.State.LoadGame;
		}
	}

	void SetActionText(string localizedKey)
	{
		labelAction.SetLocalizedKey(localizedKey);
        m_labelActionAnim.animate = localizedKey != "" ;
    }

	void OnDestroy()
	{
		if (this.buttonBack != null)
		{
			this.buttonBack.onClick.RemoveAllListeners();
		}

		if (this.buttonStart != null)
		{
			this.buttonStart.onClick.RemoveAllListeners();
		}
	}
}
