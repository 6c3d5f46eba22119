/*
 * Walks the player through game setup in three steps: pick a player, pick a level, then hold the
 * sensor still until a countdown ends. Each selector's Confirmed event hides that selector, shows
 * the next one and subscribes the next handler, so the steps run in order. Once the level is
 * confirmed, circleCountdown becomes active, and Update treats that active flag as its signal to
 * run the countdown. OnScreenHide removes the listeners and hides every step, so the next visit
 * starts again at the player step.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameInitScreen : ScreenBase
{
    public PlaneController planeController;

    [Space(10)]
    public CircleLabel circleLabel;
    public CircleLabel circleCountdown;

    [Space(10)]
    public RingSelector playerSelector;
    public RingSelector levelSelector;
    public RingSelector startSelector;

    /// <summary>
    /// Start of the hold-still countdown; it is moved forward whenever the sensor moves.
    /// </summary>
    private float m_startT;

    public override bool SupportsState(GameEngine.State state)
	{
		return state == GameEngine.State.GameInit;
	}

	protected override void OnScreenShow()
	{
        playerSelector.AddSelectionListener(OnPlayerSelected);
        playerSelector.gameObject.SetActive(true);
        levelSelector.gameObject.SetActive(false);
        startSelector.gameObject.SetActive(false);
        circleCountdown.gameObject.SetActive(false);

        // Colour feedback stays off while choosing and is turned on only for the hold step.
        planeController.colorFeedback = false;

        circleLabel.text = "GAMEINIT.circlePlayer".Localize(); 
    }

    void OnPlayerSelected(RingSelector.SelectionState state, uint index)
    {
        if (state == RingSelector.SelectionState.Selected)
        {
            // Indexes past the end of the player list leave engine.player null.
            engine.player = index < PlayerManager.players.Count ? PlayerManager.players[(int)index] : null;
        }
        else if (state == RingSelector.SelectionState.Confirmed)
        {
            playerSelector.MoveOutAndHide();
            levelSelector.AddSelectionListener(OnLevelSelected);
            levelSelector.gameObject.SetActive(true);

            circleLabel.text = "GAMEINIT.circleLevel".Localize();
        }

        // show / hide plane
        planeController.visible = state != RingSelector.SelectionState.EditPage;
    }

    void OnLevelSelected(RingSelector.SelectionState state, uint index)
    {
        if (state == RingSelector.SelectionState.Confirmed)
        {
            levelSelector.MoveOutAndHide();
            startSelector.gameObject.SetActive(true);

            circleLabel.text = "GAMEINIT.circleReady".Localize();
            // Selector indexes start at 0 and levels at 1, so index 2 gives level 3.
            engine.level = (int)index + 1;
            circleCountdown.text = TimerUtil.CountdownToString(Settings.startCenterTime);
            m_startT = Time.time;
            circleCountdown.gameObject.SetActive(true);

            planeController.colorFeedback = true;
        }

        // show / hide plane
        planeController.visible = state != RingSelector.SelectionState.EditPage;
    }

    void Update()
    {
        if (circleCountdown.gameObject.activeSelf)
        {
            // Any reading whose squared magnitude exceeds startEpsilon2 restarts the full wait, so
            // the sensor must stay still for startCenterTime without a break.
            if (engine.SensorData.sqrMagnitude > Settings.startEpsilon2)
            {
                m_startT = Time.time;
            }

            float tRemaining = Settings.startCenterTime - (Time.time - m_startT);
            circleCountdown.text = TimerUtil.CountdownToString(tRemaining);

            // Because movement resets m_startT, this is reached only after an unbroken still
            // period.
            if (tRemaining <= 0)
            {
                engine.state = GameEngine.State.GameStart;
            }
        }
    }

    protected override void OnScreenHide()
	{
        playerSelector.RemoveSelectionListener(OnPlayerSelected);
        levelSelector.RemoveSelectionListener(OnLevelSelected);
        playerSelector.gameObject.SetActive(false);
        levelSelector.gameObject.SetActive(false);
        startSelector.gameObject.SetActive(false);
        circleCountdown.gameObject.SetActive(false);
    }
}
