using UnityEngine;
using TMPro;
using UnityEngine.UI;
using static VendorColor;

/// <summary>
/// Tints optional "label" and "icon" children and dims them to 0.4 alpha while pressed.
/// </summary>
public class RingSelectorButton : Button
{
    // colors
    public VColor labelColor = VColor.White;
    public VColor iconColor = VColor.White;

    protected Color m_labelColor;
    protected Color m_labelPressedColor;
    protected Color m_iconPressedColor;


    // data stored in prefab instance when game is running

    Graphic m_icon;

    TextMeshProUGUI m_label;
    Color m_iconColor;

    protected override void Start()
    {
        base.Start();

        // all logic here must not bother the editor editing behaviour
        if (Application.isPlaying)
        {
            // Set up colors
            m_label = transform.Find("label")?.gameObject?.GetComponent<TextMeshProUGUI>();
            m_icon = transform.Find("icon")?.gameObject?.GetComponent<Graphic>();

            Color labelClr = labelColor.ToColor();
            Color iconClr = iconColor.ToColor();

            // Fallbacks: without a label, the label colour takes the icon colour, and with neither
            // it is white. The icon colour falls back to the label colour.
            m_labelColor = m_label != null ? labelClr :
                m_icon != null ? iconClr :
                Color.white;

            m_iconColor = m_icon != null ? iconClr : m_labelColor;


            // set correct intial color
            if (m_label != null)
                m_label.color = m_labelColor;

            if (m_icon != null)
                m_icon.color = m_iconColor;


            m_labelPressedColor = m_labelColor;
            m_labelPressedColor.a = 0.4f;
            m_iconPressedColor = m_iconColor;
            m_iconPressedColor.a = 0.4f;
        }
    }

    // Override DoStateTransition to handle mousedown on button
    protected override void DoStateTransition(Selectable.SelectionState state, bool instant)
    {

        // all logic here must not bother the editor editing behaviour
        if (Application.isPlaying)
        {
            // Only Pressed dims, and every other state restores the full colour. The null checks
            // also cover calls made before Start has cached the children.
            if (m_label != null)
                m_label.color = (state == SelectionState.Pressed) ? m_labelPressedColor : m_labelColor;

            if (m_icon != null)
                m_icon.color = (state == SelectionState.Pressed) ? m_iconPressedColor : m_iconColor;
        }

        // Runs after the tint, so Button's own configured transition still applies.
        base.DoStateTransition(state, instant);
    }
}
