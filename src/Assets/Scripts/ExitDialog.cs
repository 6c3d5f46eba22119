/*
 * A confirmation dialog whose text and exit action follow the engine state. In the idle states,
 * confirming quits the application; otherwise it closes the dialog and returns the engine to
 * IdlePlay. wasOpenRecently tracks whether the dialog is open, and after such a close it stays
 * true for afterExitTimeLag seconds.
 */
using UnityEngine;
using TMPro;

public class ExitDialog : MonoBehaviour
{
    public float afterExitTimeLag = 5.0f;

    public bool isOpen { get { return gameObject.activeSelf; } }
    public bool wasOpenRecently { get; private set; }

    // ==== private members ====
    TextMeshProUGUI m_dlgText;
    bool m_exitAppState;

    // ==== callbacks ====

    void Start()
    {
        // get references
        m_dlgText = transform.Find("label")?.gameObject?.GetComponent<TextMeshProUGUI>();
        GameEngine.Instance.AddStateListener(OnStateChanged, true);
    }

    private void OnStateChanged(GameEngine.State state)
    {
        switch (state) {
            case GameEngine.State.IdlePlay:
            case GameEngine.State.IdleEnd:
                m_dlgText.text = "GAMEINIT.exitApp".Localize();
                m_exitAppState = true;
                break;
            default:
                m_dlgText.text = "GAMEINIT.exitGame".Localize();
                m_exitAppState = false;
                break;
        }
    }

    // ==== methods ====

    public void Show(bool value)
    {
        // Only an actual change of visibility resets the flag and cancels a pending delayed clear,
        // so closing through Show clears the flag at once.
        if (value != gameObject.activeSelf) {
            gameObject.SetActive(value);
            CancelInvoke("OnWasClosedRecently");
            wasOpenRecently = value;
        }
    }

    private void OnWasClosedRecently()
    {
        wasOpenRecently = false;
    }

    public void OnExitClicked()
    {
        if (m_exitAppState) {
            Application.Quit();
        }
        else {
            gameObject.SetActive(false);
            // The dialog is hidden directly rather than through Show, so wasOpenRecently stays
            // true until this delayed call, 5 seconds by default.
            Invoke("OnWasClosedRecently", afterExitTimeLag);
            GameEngine.Instance.state = GameEngine.State.IdlePlay;
        }
    }

    void OnDestroy()
    {
        if (GameEngine.HasInstance)
        GameEngine.Instance.RemoveStateListener(OnStateChanged);
    }

}
