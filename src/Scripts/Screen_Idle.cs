/*
 * Idle screen for the IdlePlay and IdleEnd states. It shows best and average times, the vendor
 * logo and a start hint, and starts a new game when the sensor is moved. On each state change it
 * refreshes the score display and, for IdleEnd, schedules a return to IdlePlay after
 * endScreenDuration seconds. Update counts consecutive frames of movement while in IdlePlay with
 * the exit dialog not recently open, and switches to GameInit once the count passes
 * Settings.startMoveCount.
 */
using UnityEngine;
using UnityEngine.UI;
using static VendorColor;

public class IdleScreen : ScreenBase
{
    public float endScreenDuration = 5f;

    public CircleLabel circleStart;
    public CircleTimerLabel circleTime;
    public RectTransform logos;
    public Button buttonInfo;
    public Button buttonExit;
    public ExitDialog exitDialog;

    /// <summary>
    /// Consecutive frames with sensor movement; any frame that fails the check resets it to 0.
    /// </summary>
    private int m_sensorMovedCnt;

    public override bool SupportsState(GameEngine.State state)
	{
        return state == GameEngine.State.IdlePlay || state == GameEngine.State.IdleEnd;
	}

    protected override void OnScreenShow()
	{
        m_sensorMovedCnt = 0;
        exitDialog.Show(false);
        UpdateButtons();

        // -1 when there is no device, so no logo child matches and all logos are hidden.
        int vendorId = engine.device != null ? (int)engine.device.vendorId : -1;

        for (int i = 0; i < logos.childCount; i++)
        {
            // Logo children are ordered by vendor id: child i is shown only for vendor i.
            logos.GetChild(i).gameObject.SetActive(vendorId == i);
        }
    }

    public override void OnChangeLanguage()
    {
        string key;

        // A null device falls to the default case, so the disc text is shown.
        switch (engine.device?.deviceId)
        {
            case LANTELINDevice.DEVICE_BALL:
                key = "IDLE.circleStartBall";
                break;
            case LANTELINDevice.DEVICE_CUSHION:
                key = "IDLE.circleStartCushion";
                break;
			default:
                key = "IDLE.circleStartDisc";
                break;
        }

        circleStart.text = key.Localize();

        circleTime.topLabel = "label.best".Localize();
        circleTime.bottomLabel = "label.average".Localize();
    }

    public void OnInfoClicked()
    {
        engine.state = GameEngine.State.Info;
    }

    protected override void OnStateChanged(GameEngine.State state)
    {
        // Cancelled on every state change, so a pending return from IdleEnd never fires after
        // leaving it, and a new IdleEnd restarts the full wait.
        CancelInvoke("RestartGame");
        if (SupportsState(state))
        {
            var results = engine.results;
            bool showHiscores = results.numberOfRuns > 0;

            circleTime.gameObject.SetActive(showHiscores);
            circleTime.topText = TimerUtil.TimerToString(results.bestTime, true);
            circleTime.bottomText = TimerUtil.TimerToString(results.averageTime, true);

            // The logos sit lower when the score circle is visible and higher when it is hidden.
            logos.anchoredPosition = new Vector2(logos.anchoredPosition.x, showHiscores ? -293 : -83);

            if (state == GameEngine.State.IdleEnd)
            {
                Invoke("RestartGame", endScreenDuration);
            }
        }
    }

    void Update()
    {
        UpdateButtons();

        if (engine.state == GameEngine.State.IdlePlay &&
            !exitDialog.wasOpenRecently &&
            engine.SensorData.sqrMagnitude > Settings.startEpsilon2)
            m_sensorMovedCnt++;
        else
            m_sensorMovedCnt = 0;

        // E.g. if startMoveCount were 3, the state would change on the fourth consecutive moving
        // frame.
        if (m_sensorMovedCnt > Settings.startMoveCount)
        {
            engine.state = GameEngine.State.GameInit;
        }
    }

    void UpdateButtons()
    {
        bool menuOpen = exitDialog.isOpen;

        buttonInfo.gameObject.SetActive(!menuOpen);
        buttonExit.gameObject.SetActive(!menuOpen);
        // The start hint is hidden in debug mode and just after the exit dialog was used.
        circleStart.gameObject.SetActive(!engine.debugMode && !exitDialog.wasOpenRecently);
    }

    void RestartGame()
    {
        engine.state = GameEngine.State.IdlePlay;
    }
}
