/*
 * A language dropdown that lists each available localization culture by native name and switches
 * the loaded language on selection. Its look is set by hand: DoStateTransition forwards each
 * selection state to OnUpdateState, which toggles a frame and colours the arrow and caption.
 * OnDeviceChanged sets the colour blocks of the dropdown and its item template. Item toggles are
 * recoloured through the public OnItemSelected and OnItemDeselected methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : Dropdown
{
    private GameObject      m_frame;
    private Graphic         m_arrow;

    // ISO 639-1 language codes
    private List<string>    m_langs;

    // ==== callbacks ====

    protected override void Start()
    {
        base.Start();
        // Lookups, listeners and options are skipped outside play mode.
        if (!Application.isPlaying)
            return;

        m_frame = transform.Find("frame")?.gameObject;
        m_arrow = transform.Find("arrow")?.gameObject?.GetComponent<Graphic>();

        GameEngine.Instance.AddDeviceListener(OnDeviceChanged, true);

        // fill languages dropdown
        m_langs = new List<string>();
        var options = new List<string>();
        var languages = SmartLocalization.LanguageManager.GetAvailableLanguageCultures();
        foreach (var c in languages.cultureInfos)
        {
            options.Add(c.nativeName);
            // m_langs runs parallel to the options, so a dropdown index maps straight to a
            // language code.
            m_langs.Add(c.languageCode);
        }
        AddOptions(options);
        value = m_langs.IndexOf(SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        // The listener is added after value is set, so selecting the initial entry does not call
        // ChangeLanguage.
        onValueChanged.AddListener(OnLanguageSelected);
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Custom colours are applied before the base transition, and only in play mode, where
        // Start has looked up the frame and arrow.
        if (Application.isPlaying)
            OnUpdateState(state);
        base.DoStateTransition(state, instant);
    }


    // listeners

    void OnUpdateState(SelectionState state)
    {
        switch(state)
        {
            case SelectionState.Normal:
            case SelectionState.Highlighted:
            case SelectionState.Selected:
                if (m_frame != null)
                    m_frame.SetActive(true);
                if (m_arrow != null)
                    m_arrow.color = Color.black;
                captionText.color = Color.black;
                break;

            case SelectionState.Pressed:
                if (m_frame != null)
                    m_frame.SetActive(false);
                if (m_arrow != null)
                    m_arrow.color = Color.white;
                captionText.color = Color.white;
                break;

            case SelectionState.Disabled:
                if (m_frame != null)
                    m_frame.SetActive(false);
                if (m_arrow != null)
                    m_arrow.color = Color.gray;
                captionText.color = Color.gray;
                break;
        }
    }

    private void OnItemSelection(Toggle item, bool selected)
    {
        // The selected item gets a white check graphic and text; other items get black.
        Color col = selected ? Color.white : Color.black;
        item.graphic.color = col;
        item.GetComponentInChildren<Text>().color = col;
    }

    public void OnItemSelected(Toggle item)
    {
        OnItemSelection(item, true);
    }

    public void OnItemDeselected(Toggle item)
    {
        OnItemSelection(item, false);
    }

    private void OnLanguageSelected(int value)
    {
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(m_langs[value]);
    }

    private void OnDeviceChanged(LANTELINDevice device)
    {
        var color1 = Color.white;
        var color2 = VendorColor.VColor.GhostDown.ToColor();
        var colors = this.colors;
        colors.normalColor = color1;
        colors.highlightedColor = color1;
        colors.pressedColor = color2;
        colors.selectedColor = color1;
        colors.disabledColor = new Color32(192, 192, 192, 255);
        this.colors = colors;
        // ColorBlock is a struct, so the dropdown keeps the block assigned above. This changed
        // copy gives the item template a clear normal state and a selected state in the pressed
        // colour.
        colors.normalColor = Color.clear;
        colors.selectedColor = color2;
        itemText.transform.parent.GetComponent<Toggle>().colors = colors;

        // Reapplies the frame, arrow and caption colours for the current state after the colour
        // change.
        OnUpdateState(currentSelectionState);
    }

    protected override void OnDestroy()
    {
        if (GameEngine.HasInstance)
            GameEngine.Instance.RemoveDeviceListener(OnDeviceChanged);
        onValueChanged.RemoveAllListeners();
        base.OnDestroy();
    }

}
