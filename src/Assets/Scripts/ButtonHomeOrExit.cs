/*
 * A button whose label and visibility follow the game engine's state: it reads EXIT in the idle
 * states and HOME during a game, and it opens or closes the exit dialog. It listens for state
 * changes only in play mode. When destroyed, it stops listening if the engine still exists.
 */
using UnityEngine;
using TMPro;

public class ButtonHomeOrExit : LANTELINButton
{
    // set in inspector
    public ExitDialog exitDialog;

    private TextMeshProUGUI m_textLabel;

    protected override void Start()
    {
        base.Start();

        invertLabelColor = true;

        if (Application.isPlaying) {
            m_textLabel = transform.Find("label")?.gameObject?.GetComponent<TextMeshProUGUI>();
            GameEngine.Instance.AddStateListener(OnStateChanged, true);
       }
    }

    private void OnStateChanged(GameEngine.State state)
    {
        var text = "";
        switch (state)
        {
            case GameEngine.State.IdlePlay:
            case GameEngine.State.IdleEnd:
                text = "EXIT";
                break;
            case GameEngine.State.GameInit:
            case GameEngine.State.GameStart:
            case GameEngine.State.GamePlay:
            case GameEngine.State.GameEnd:
                text = "HOME";
                break;
        }
        m_textLabel.text = text;
        // States not listed leave the text empty, which hides the button.
        gameObject.SetActive(text != "");
    }

    public void ShowExitDialog(bool show)
    {
        // The button stays non-interactable while the dialog is open.
        interactable = !show;
        exitDialog.Show(show);
    }

    protected override void OnDestroy()
    {
        if (GameEngine.HasInstance) {
            GameEngine.Instance.RemoveStateListener(OnStateChanged);
        }
        base.OnDestroy();
    }

}
