/*
 * Keeps every ScreenBase under this object in step with the engine: each state change is passed to
 * all screens, which show or hide themselves, and language changes are forwarded as well.
 * OnDestroy removes the listeners only if the singletons still exist.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;

public class ScreenSwitcher : MonoBehaviour
{
	private ScreenBase[] m_screens;

	void Start()
    {
        // The true argument includes inactive children, since hidden screens must still receive
        // states in order to show themselves.
        m_screens = GetComponentsInChildren<ScreenBase>(true);

        GameEngine.Instance.AddStateListener(OnStateChanged, true);
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
    }

    void OnStateChanged(GameEngine.State state)
    {
        foreach (var screen in m_screens)
            screen.UpdateState(state);
    }

    void OnChangeLanguage(LanguageManager languageManager)
    {
	    foreach (var screen in m_screens)
		    screen.OnChangeLanguage();
    }

    void OnDestroy()
    {
        if (GameEngine.HasInstance)
        {
            GameEngine.Instance.RemoveStateListener(OnStateChanged);
        }

        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }
}
