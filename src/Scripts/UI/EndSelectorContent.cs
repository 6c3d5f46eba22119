/*
 * Drives the three pages of an end-of-game ring: a results page, a highscore table and a new-game
 * page. On the results page, four quadrant icons are coloured from static and dynamic
 * measurements. InitContent wires the delete-highscores button and its confirmation dialog on the
 * primary ring only, and destroys them on the other ring. UpdateContent shows the page for the
 * current index, refreshes it and passes any selection state on through m_selectionEvent. Deleting
 * clears the stored measurements, closes the dialog and refreshes the primary ring with no state.
 * The delete handlers rely on the fields that InitContent sets on the primary ring.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static VendorColor;

public class EndSelectorContent : RingSelector.ContentBase
{
    /// <summary>
    /// Fixed page count: 0 is results, 1 is highscores, 2 is new game; GetTitle maps any index
    /// above 1 to the new-game title.
    /// </summary>
    public override uint numberOfItems { get { return 3; } }
    public override uint index
    {
        get;
        set;
    }

    public GameObject buttonForward;

    #region Code

    protected override string GetTitle(uint index)
    {
        switch (index)
        {
            case 0:  return "GAMEEND.results".Localize();
            case 1:  return "GAMEEND.score".Localize();
            default: return "GAMEEND.newGame".Localize();
        }
    }

    public override void InitContent(Transform content, bool isPrimaryRing)
    {
        var score = content.Find("score");

        var btnDelete = score.Find("btnDelete").gameObject;
        var dlgDelete = score.Find("dlgDelete").gameObject;

        // A fixed label is used when the engine has no device; the label is written on both rings.
        string device = GameEngine.Instance.device?.deviceName.ToUpper() ?? "LANTELIN DISC";
        score.Find("labelDevice").GetComponent<TextMeshProUGUI>().text = device;

        if (isPrimaryRing)
        {
            m_ringTrafo = content;

            m_buttonDelete = btnDelete.GetComponent<Button>();
            
            m_dialogDelete = dlgDelete;
            // The dialog starts hidden and is opened only through the delete button.
            m_dialogDelete.SetActive(false);
            m_buttonDeleteCancel = dlgDelete.transform.Find("btnCancel").GetComponent<Button>();
            m_buttonDeleteOk     = dlgDelete.transform.Find("btnOk").GetComponent<Button>();

            m_buttonDelete.onClick.AddListener(() => OnShowDeleteDialog(true));
            m_buttonDeleteCancel.onClick.AddListener(() => OnShowDeleteDialog(false));
            m_buttonDeleteOk.onClick.AddListener(OnDeleteList);
        }
        else
        {
            // The secondary ring gets no delete controls, so none of the m_ fields are set for it.
            Destroy(btnDelete);
            Destroy(dlgDelete);
        }
    }

    public override void UpdateContent(Transform content, RingSelector.SelectionState? state)
    {
        // The background circle, found two levels above the content, is hidden on the results page
        // and shown on the other pages.
        content.parent.parent.Find("circleBG").GetComponent<Renderer>().enabled = index != 0;

        var page  = content.Find("page");
        var score = content.Find("score");
        var newGame = content.Find("newGame");

        page .gameObject.SetActive(index == 0);
        score.gameObject.SetActive(index == 1);
        newGame.gameObject.SetActive(index  > 1);

        buttonForward.SetActive(index > 1);

        // The delete button is hidden on every page except highscores; on that page its visibility
        // is decided below.
        if (index != 1)
            m_buttonDelete.gameObject.SetActive(false);

        if (index == 0)
        {
            var stat = page.Find("stat");
            var dyn  = page.Find("dyn");

            // Icons under "stat" take the static measurement and those under "dyn" take the
            // dynamic one.
            SetSectorColor(Quadrant.Top,    stat, true);
            SetSectorColor(Quadrant.Right,  stat, true);
            SetSectorColor(Quadrant.Bottom, stat, true);
            SetSectorColor(Quadrant.Left,   stat, true);

            SetSectorColor(Quadrant.Top,    dyn,  false);
            SetSectorColor(Quadrant.Right,  dyn,  false);
            SetSectorColor(Quadrant.Bottom, dyn,  false);
            SetSectorColor(Quadrant.Left,   dyn,  false);
        }
        else if (index == 1)
        {
            var results = GameEngine.Instance.results;
            var list = results.highscoreList;

            // The delete button appears only while the ring is Selected and the list has entries,
            // so a refresh with a null state hides it.
            m_buttonDelete.gameObject.SetActive(state == RingSelector.SelectionState.Selected && list.Count > 0);
        
            var rows = score.Find("table").GetComponentsInChildren<HighscoreRow>(true);
            var total = rows.Length;

            for (int i = 1; i <= total; ++i)
            {
                // The last row shows lastRank when that rank falls outside the table. With 5 rows
                // and lastRank 8, rows show ranks 1 to 4, then 8. With lastRank 3, rows show 1 to
                // 5 and row 3 is highlighted. Ranks past the end of the list get a null entry.
                int rank = i != total || results.lastRank <= rows.Length ? i : results.lastRank;
                var value = rank <= list.Count ? list[rank - 1] : null;
                rows[i - 1].SetHighscore(rank, value);
                rows[i - 1].selected = rank == results.lastRank;
            }
        }

        // A null state, as passed after deletion, refreshes the content without raising a
        // selection event.
        if (state.HasValue)
            m_selectionEvent.Invoke(state.Value, index);
    }

    /// <summary>
    /// Colours the icon named by the quadrant's letter under trafo: below skillOk it is bad, below
    /// skillGood neutral, otherwise good. Any other quadrant returns without changing anything.
    /// </summary>
    private void SetSectorColor(Quadrant quadrant, Transform trafo, bool staticResult)
    {
        string path;
        switch (quadrant)
        {
            default: return;
            case Quadrant.Left:   path = "L"; break;
            case Quadrant.Top:    path = "T"; break;
            case Quadrant.Right:  path = "R"; break;
            case Quadrant.Bottom: path = "B"; break;
        }

        var icon = trafo.Find(path).GetComponent<Unity.VectorGraphics.SVGImage>();
        float value = GameEngine.Instance.results.GetMeasurement(quadrant, staticResult);

        if (value < Settings.skillOk)
            icon.color = VendorColor.VColor.Bad.ToColor();
        else if (value < Settings.skillGood)
            icon.color = VendorColor.VColor.Neutral.ToColor();
        else
            icon.color = VendorColor.VColor.Good.ToColor();
    }

    private void OnShowDeleteDialog(bool show)
    {
        // Opening the dialog reports Inactive and disables the ring UI; closing it reports
        // Selected and enables the UI again.
        m_selectionEvent.Invoke(show ? RingSelector.SelectionState.Inactive : RingSelector.SelectionState.Selected, index);
        m_dialogDelete.SetActive(show);
        GetComponent<RingSelector>().EnableUI(!show);
    }

    private void OnDeleteList()
    {
        var engine = GameEngine.Instance;
        // Only the entries for the engine's current device, level and speed factor are cleared.
        engine.results.ClearMeasurements(engine.device, engine.level, engine.speedFactor);
        OnShowDeleteDialog(false);
        // The refresh redraws the emptied table and hides the delete button, because a null state
        // is not Selected.
        UpdateContent(m_ringTrafo, null);
    }

    private void OnDestroy()
    {
        // Removes the listeners added in InitContent.
        m_buttonDelete      .onClick.RemoveAllListeners();
        m_buttonDeleteCancel.onClick.RemoveAllListeners();
        m_buttonDeleteOk    .onClick.RemoveAllListeners();
    }

    #endregion

    #region Members

    /// <summary>
    /// These fields are assigned only on the primary ring, in InitContent.
    /// </summary>
    Transform m_ringTrafo;
    Button    m_buttonDelete;
    GameObject m_dialogDelete;
    Button    m_buttonDeleteCancel;
    Button    m_buttonDeleteOk;

    #endregion
}
