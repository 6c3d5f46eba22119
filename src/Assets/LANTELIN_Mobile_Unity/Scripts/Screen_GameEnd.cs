/*
 * Shows the result of a finished run (last time against best and average, plus the level) and then
 * waits on a countdown of screenDuration seconds. OnScreenShow fills the labels, stamps m_startT
 * and subscribes to the end selector. OnScreenSelected either records a confirmed choice or
 * restarts the countdown. Update ticks the countdown each frame and, when it runs out or a choice
 * is confirmed, moves the engine to GameInit or IdlePlay.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class GameEndScreen : ScreenBase
{
	public float screenDuration = 60f;
    public CircleTimerLabel circleTime;
    public CircleLabel circleLevel;
    public TextMeshProUGUI textTimerNext;
    public RingSelector endSelector;

    /// <summary>
    /// Time the countdown started; a negative value means no countdown is running, so Update
    /// returns at once.
    /// </summary>
    private float m_startT = -1f;
    private bool m_startClicked;

    public override bool SupportsState(GameEngine.State state)
    {
	    return state == GameEngine.State.GameEnd;
    }

    protected override void OnScreenShow()
    {
        var results = engine.results;

        // best time

        float time = results.lastTime;

        // Exact float comparison: the top label reads best only when the last time equals the
        // stored best time.
        circleTime.topLabel = (time == results.bestTime ? "label.best" : "label.time").Localize();
        circleTime.topText = TimerUtil.TimerToString(time, true);

        // average time

        float avg = 0f;

        if (results.numberOfRuns < 2)
        {
            circleTime.bottomLabel = "label.first".Localize();
            circleTime.bottomText = "";
        }
        else
        {
            // A positive value means slower than average; e.g. a last time of 42 s against an
            // average of 40 s gives 2.
            avg = time - results.averageTime;

            circleTime.bottomLabel = "label.average".Localize();
            circleTime.bottomText = avg != 0 ? TimerUtil.SecsToString(avg, true) : "";
        }

        // With fewer than two runs avg stays 0 and the colour is green; only a run slower than
        // average turns it red.
        circleTime.bottomColor = avg > 0 ? VendorColor.VColor.Red : VendorColor.VColor.Green;

        // level

        circleLevel.text = "label.level".Localize() + " " + engine.level;

        textTimerNext.text = TimerUtil.CountdownToString(screenDuration);
        m_startT = Time.time;
        m_startClicked = false;
        GetComponent<AudioSource>().Play();

        // show and reset selector
        endSelector.gameObject.SetActive(true);
        endSelector.GetComponent<EndSelectorContent>().index = 0;
        endSelector.AddSelectionListener(OnScreenSelected);
	}

    /// <summary>
    /// A Confirmed state ends the screen on the next Update; any other selection state restarts the
    /// countdown, so using the selector keeps the screen open.
    /// </summary>
    private void OnScreenSelected(RingSelector.SelectionState state, uint index)
    {
        if (state == RingSelector.SelectionState.Confirmed)
        {
            endSelector.RemoveSelectionListener(OnScreenSelected);
            m_startClicked = true;
        }
        else
            m_startT = Time.time;
    }

    protected override void OnScreenHide()
    {
        endSelector.RemoveSelectionListener(OnScreenSelected);
        endSelector.gameObject.SetActive(false);
    }
	
	void Update()
	{
        if (m_startT < 0) return;

        float tRemaining = screenDuration - (Time.time - m_startT);

        // next game
        textTimerNext.text = TimerUtil.CountdownToString(tRemaining);

        if (tRemaining <= 0 || m_startClicked)
        {
            // Cleared before the state change so the transition fires only once.
            m_startT = -1;
            // A confirmed choice goes to a new game setup; a timeout returns to idle.
            engine.state = m_startClicked ?
                            GameEngine.State.GameInit :
                            GameEngine.State.IdlePlay;
        }
    }
}
