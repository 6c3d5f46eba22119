/*
 * Ring content for choosing a player: one item per PlayerManager player, plus a final add-new
 * item. The primary ring holds an edit page with a name field, plane toggles, a delete button with
 * a confirmation dialog, and an OK button. Confirming the add-new item or saving or deleting a
 * player calls FlipSides on the RingSelector. A name containing certain words replaces the plane
 * toggles with an image and stores a plane index past the toggles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayerSelectorContent : RingSelector.ContentBase
{
    /// <summary>
    /// Player indexes run from 0 to Count-1, and index Count is the add-new item.
    /// </summary>
    public override uint numberOfItems { get { return (uint)(PlayerManager.players.Count + 1); } }
    public override uint index
    {
        get;
        set;
    }

    public InputField inputName;
    public Toggle[]   togglePlanes;
    public GameObject imageVirus;

    public Button     buttonDelete;
    public GameObject dialogDelete;
    public Button     buttonDeleteCancel;
    public Button     buttonDeleteOk;

    public Button     buttonOk;

    #region Code

    protected override string GetTitle(uint index)
    {
        if (index < numberOfItems-1)
            return PlayerManager.players[(int)index].name;
        return "GAMEINIT.addNew".Localize();
    }

    public override void InitContent(Transform content, bool isPrimaryRing)
    {
        var edit = content.Find("editPage");

        if (isPrimaryRing)
        {
            edit.localRotation = Quaternion.Euler(180, 0, 0);

            // The name is checked on every edit so the toggles and image follow the typed text.
            inputName.onValueChanged.AddListener(CheckForEasterEgg);

            buttonDelete.onClick.AddListener(() => OnShowDeleteDialog(true));
            buttonDeleteCancel.onClick.AddListener(() => OnShowDeleteDialog(false));
            buttonDeleteOk.onClick.AddListener(OnDeletePlayer);
            buttonOk.onClick.AddListener(OnEditPlayer);
            return;
        }

        Destroy(edit.gameObject);
    }

    public override void UpdateContent(Transform content, RingSelector.SelectionState? state)
    {
        bool isEnd = isAtEnd;
        bool edit  = state == RingSelector.SelectionState.EditPage;

        var page  = content.Find("page");
        var value = content.Find("editPage");

        page.Find("label").GetComponent<TextMeshProUGUI>().text = isEnd ? "GAMEINIT.newPlayer".Localize() : GetTitle(index);
        page .gameObject.SetActive(!edit);

        if (value != null)
            value.gameObject.SetActive(edit);

        // Confirming the add-new item flips the ring instead of reporting the confirmation;
        // clearing state stops the selection event.
        if (isEnd && state == RingSelector.SelectionState.Confirmed)
        {
            FlipSides();
            state = null;
        }
        else if (edit)
        {
            dialogDelete.SetActive(!isEnd);
            // The name field starts empty for a new player and holds the current name for an
            // existing one.
            inputName.text = isEnd ? "" : GetTitle(index);
            inputName.Select();

            var plyr  = isEnd ? null : PlayerManager.players[(int)index];
            int plane = plyr?.plane ?? 0;
            // A stored plane past the toggles, such as the value saved when the image was shown,
            // falls back to toggle 0. The name check right after then hides the toggles again for
            // such names.
            if (plane >= togglePlanes.Length)
                plane = 0;
            togglePlanes[plane].isOn = true;

            CheckForEasterEgg(plyr?.name ?? "");
            OnShowDeleteDialog(false);
        }

        if (state.HasValue)
            m_selectionEvent.Invoke(state.Value, index);
    }

    private void OnShowDeleteDialog(bool show)
    {
        dialogDelete.SetActive(show);
        // Delete is offered only for an existing player while at least two players exist, since
        // numberOfItems counts the add-new item.
        buttonDelete.gameObject.SetActive(!isAtEnd && numberOfItems > 2);
        buttonOk.gameObject.SetActive(!show);
        // While the dialog is open, OK is hidden and the name cannot be edited.
        inputName.interactable = !show;
    }

    private void OnDeletePlayer()
    {
        PlayerManager.DeletePlayer((int)index);
        // Stepping back keeps the index in range after removal. Deleting player 0 keeps index 0,
        // which then points at the next player or at the add-new item.
        if (index > 0)
            --index;
        FlipSides();
    }

    private void CheckForEasterEgg(string name)
    {
        name = name.ToLower();
        // The check is a case-insensitive substring match, so "MyVirus" also matches.
        bool hasVirus = name.Contains("corona") || name.Contains("covid") || name.Contains("virus");

        imageVirus.SetActive(hasVirus);
        foreach (var toggle in togglePlanes)
            toggle.gameObject.SetActive(!hasVirus);
    }

    private void OnEditPlayer()
    {
        // An empty name refocuses the field and saves nothing.
        if (inputName.text.Length == 0)
        {
            inputName.Select();
            return;
        }

        int plane = 0;
        // When the image is shown, the saved plane equals the toggle count. Otherwise it is the
        // first toggle that is on, or 0 if none is on.
        if (imageVirus.activeSelf)
            plane = togglePlanes.Length;
        else
        {
            for (int i = 0; i < togglePlanes.Length; ++i)
                if(togglePlanes[i].isOn)
                {
                    plane = i;
                    break;
                }
        }

        PlayerManager.UpdatePlayer((int)index, inputName.text, plane);
        FlipSides();
    }

    private void FlipSides()
    {
        GetComponent<RingSelector>().FilpSides(false);
    }

    private void OnDestroy()
    {
        inputName          .onValueChanged.RemoveAllListeners();
        buttonDelete       .onClick       .RemoveAllListeners();
        buttonDeleteCancel .onClick       .RemoveAllListeners();
        buttonDeleteOk     .onClick       .RemoveAllListeners();
        buttonOk           .onClick       .RemoveAllListeners();
    }

    #endregion
}
