/*
 * Updates, each frame, the number of rings still to pass and the time since the screen appeared.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayScreen : ScreenBase
{
    public CircleLabel circleRings;
    public CircleLabel circleTimer;

    private float m_startT;

    public override bool SupportsState(GameEngine.State state)
	{
		return state == GameEngine.State.GamePlay;
	}

	protected override void OnScreenShow()
	{
        m_startT = Time.time;

        Update();
    }

	void Update()
	{
        // Progress 0.25 with 8 rings gives ceil(0.75 × 8) = 6; rounding up keeps a partly passed
        // ring counted.
        int ringIndex = Mathf.CeilToInt((1f - engine.gameProgress) * engine.numberOfRings);

        circleRings.text = ringIndex.ToString();
        circleTimer.text = TimerUtil.TimerToString(Time.time - m_startT, true);
	}
}
