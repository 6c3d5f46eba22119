/*
 * Runs the start-light sequence before play. Each second one child of startRings is lit in turn
 * with a short beep; after the last one all lights go off, a long beep plays and the state becomes
 * GamePlay. StepCountdown reschedules itself with Invoke, and OnScreenHide cancels that chain.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStartScreen : ScreenBase
{
    public Transform startRings;
    public CircleLabel circleRings;

    private AudioSource m_shortBeep;
    private AudioSource m_longBeep;
    private int m_countdown;

    public override bool SupportsState(GameEngine.State state)
	{
		return state == GameEngine.State.GameStart;
	}

    protected override void OnScreenInit()
    {
        var beeps = startRings.GetComponents<AudioSource>();
        // startRings needs at least two AudioSources: the first is the short beep and the second
        // the long one.
        m_shortBeep = beeps[0];
        m_longBeep = beeps[1];
    }

    protected override void OnScreenShow()
	{
        int ringIndex = Mathf.CeilToInt((1f - engine.gameProgress) * engine.numberOfRings);
        circleRings.text = ringIndex.ToString();

        m_countdown = 0;
        StepCountdown();
    }

    protected override void OnScreenHide()
    {
        CancelInvoke("StepCountdown");
    }

    void StepCountdown()
	{
        int numLights = startRings.childCount;

        for (int i = 0; i < numLights; ++i)
            startRings.GetChild(i).gameObject.SetActive(i == m_countdown);

        if (m_countdown < numLights)
        {
            m_shortBeep.Play();

            m_countdown++;
            Invoke("StepCountdown", 1f);
        }
        else
        {
            m_longBeep.Play();

            engine.state = GameEngine.State.GamePlay;
        }
    }
}
