/*
 * Ring content with one item per configured level, each titled with its 1-based number. The index
 * is read lazily from the engine's current level. In debug mode the primary ring offers an edit
 * page with a speed slider. When that page is left, the slider value is written back as the
 * engine's speed factor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectorContent : RingSelector.ContentBase
{
    public override uint numberOfItems { get { return (uint)Settings.numberOfLevels; } }
    public override uint index
    {
        get 
        {
            // -1 means the index has not been read yet. A level of 3 gives index 2, and a level of
            // 0 or below gives index 0. After the first read, only the setter changes the index.
            if (m_index < 0)
                m_index = Mathf.Max(GameEngine.Instance.level, 1) - 1;
            return (uint)m_index;
        }
        set { m_index = (int)value; }
    }

    public Slider             sliderSpeed;
    public TextMeshProUGUI    labelSpeed;

    #region Code

    protected override string GetTitle(uint index)
    {
        return "label.level".Localize() + " " + (index+1);
    }

    public override void InitContent(Transform content, bool isPrimaryRing)
    {
        var edit = content.Find("editPage");

        if (isPrimaryRing)
        {
            // The primary ring keeps the edit page, turned 180 degrees about x; the other ring
            // destroys it.
            edit.localRotation = Quaternion.Euler(180, 0, 0);
            return;
        }

        Destroy(edit.gameObject);
    }

    public override void UpdateContent(Transform content, RingSelector.SelectionState? state)
    {
        var engine = GameEngine.Instance;
        // The edit page counts only in debug mode and in the EditPage state.
        bool edit  = engine.debugMode && state == RingSelector.SelectionState.EditPage;

        var page  = content.Find("page");
        var value = content.Find("editPage");

        page.Find("label").GetComponent<TextMeshProUGUI>().text = GetTitle(index);
        page.Find("btnEdit").gameObject.SetActive(engine.debugMode);
        page .gameObject.SetActive(!edit);

        // editPage can be null here on the ring where it was destroyed.
        if (value != null)
            value.gameObject.SetActive(edit);

        if (edit)
        {
            // The slider works in tenths. A speedFactor of 0.73 shows as 7, and leaving the edit
            // page writes back 0.7.
            sliderSpeed.value = Mathf.Round(10 * engine.speedFactor);
        }
        else if (mEditWasActive)
        {
            // The write-back runs only on the first update after the edit page closes, which
            // mEditWasActive tracks.
            engine.speedFactor = sliderSpeed.value / 10;
        }

        mEditWasActive = edit;
        if (state.HasValue)
            m_selectionEvent.Invoke(state.Value, index);
    }

    public void OnSpeedChanged(float speed)
    {
        // A slider value of 8 shows as "80%".
        labelSpeed.text =  (10 * speed) + "%";
    }

    #endregion

    #region Members

    int m_index = -1;
    bool mEditWasActive;
    #endregion
}
