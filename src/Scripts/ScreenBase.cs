using UnityEngine;

public abstract class ScreenBase : MonoBehaviour
{
    protected GameEngine engine { get; private set; }

    /// <summary>
    /// Called once when a state occurs that this screen supports
    /// </summary>
    protected virtual void OnScreenInit()
    {
    }

    /// <summary>
    /// Called whenever this screen becomes visible
    /// </summary>
    protected virtual void OnScreenShow()
    {
    }

    /// <summary>
    /// Called whenever this screen has to become invisible
    /// </summary>
    protected virtual void OnScreenHide()
	{
	}

    /// <summary>
    /// Called whenever the game state has changed
    /// </summary>
    protected virtual void OnStateChanged(GameEngine.State state)
    {
    }

    public virtual void OnChangeLanguage()
    {
    }

    /// <summary>
    /// Returns whether this screen should be visible during a certain state
    /// </summary>
    public abstract bool SupportsState(GameEngine.State state);

    /// <summary>
    /// Call this to (de)activate this screen, depending on the supported states
    /// </summary>
    public void UpdateState(GameEngine.State state)
    {
        bool show = SupportsState(state);
        // Must be computed before SetActive, because it compares against the previous active
        // state.
        bool change = gameObject.activeSelf != show;

        gameObject.SetActive(show);

        // On the first show, engine is set, init and language run once, and show is forced even if
        // the object was already active.
        if (show && engine == null)
        {
            engine = GameEngine.Instance;

            OnScreenInit();
            OnChangeLanguage();
            change = true;
        }

        // switch visibility

        if (change)
        {
            if (show)
                OnScreenShow();
            else
                OnScreenHide();
        }

        // A screen that has never been shown has no engine and receives no state callbacks.
        if (engine != null)
        {
            OnStateChanged(state);
        }
    }
}
