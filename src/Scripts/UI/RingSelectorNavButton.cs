/*
 * Extends RingSelectorButton with three properties whose setters push values straight onto child
 * Graphics found by name. color tints the button itself, the label and icon1-icon3;
 * backgroundColor tints state1-state3; and state shows those state layers cumulatively. Start
 * re-applies the serialized values at play time. The overridden DoStateTransition dims icon1-icon3
 * to the pressed label color, then the base class colors the label and icon.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using static VendorColor;

public class RingSelectorNavButton : RingSelectorButton
{
    // colors

    [SerializeField]
    VColor m_color = VColor.White;

    /// <summary>
    /// Setting this also replaces the inherited label colors, so pressing shows this color at alpha
    /// 0.4.
    /// </summary>
    public VColor color
    {
        get
        {
            return m_color;
        }
        set
        {
            // the color variable is serialized, so value is stored
            m_color = value;

            Color c = value.ToColor();
            Graphic g = GetComponent<Graphic>();
            if (g != null)
                g.color = c;

            // Missing children, and children without a Graphic, are skipped.
            g = transform.Find("label")?.GetComponent<Graphic>();
            if (g != null)
                g.color = c;

            g = transform.Find("icon1")?.GetComponent<Graphic>();
            if (g != null)
                g.color = c;
            g = transform.Find("icon2")?.GetComponent<Graphic>();
            if (g != null)
                g.color = c;
            g = transform.Find("icon3")?.GetComponent<Graphic>();
            if (g != null)
                g.color = c;

            m_labelColor = c;
            c.a = 0.4f;
            m_labelPressedColor = c;
        }
    }

    [SerializeField]
    VColor m_backgroundColor = VColor.White;
    /// <summary>
    /// Any color other than White is drawn at alpha 0.6; White keeps the alpha that ToColor
    /// returns.
    /// </summary>
    public VColor backgroundColor
    {
        get
        {
            return m_backgroundColor;
        }
        set
        {
            m_backgroundColor = value;

            Color c = value.ToColor();
            if (value != VColor.White)
                c.a = 0.6f;

            Graphic g = transform.Find("state1")?.GetComponent<Graphic>();
            if (g != null)
                g.color = c;
            g = transform.Find("state2")?.GetComponent<Graphic>();
            if (g != null)
                g.color = c;
            g = transform.Find("state3")?.GetComponent<Graphic>();
            if (g != null)
                g.color = c;
        }
    }


    [SerializeField]
    int m_state = 0;

    Graphic[] m_stateIcons = new Graphic[3];

    /// <summary>
    /// The layers add up: 0 hides all, 1 shows state1, 2 adds state2 and 3 shows all three.
    /// RingSelector uses 1 for an inside sector, 2 for an outer one and 3 while blinking.
    /// </summary>
    public int state
    {
        get
        {
            return m_state;
        }
        set
        {
            m_state = value;


            var icon = transform.Find("state1");
            if (icon != null)
                icon.gameObject.SetActive(value >= 1);

            icon = transform.Find("state2");
            if (icon != null)
                icon.gameObject.SetActive(value >= 2);

            icon = transform.Find("state3");
            if (icon != null)
                icon.gameObject.SetActive(value >= 3);
        }
    }

    /// <summary>
    /// Runs after base.Start, so re-running the setters overrides the label colors the base picked
    /// and pushes the serialized colors onto the graphics. It then caches icon1-icon3 for
    /// DoStateTransition; missing ones stay null and are skipped.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // all logic here must not bother the editor editing behaviour
        if (Application.isPlaying)
        {
            color = m_color;
            backgroundColor = m_backgroundColor;

            // editor can/should use prefab properties, see inpsector properties
            m_stateIcons[0] = transform.Find("icon1")?.gameObject?.GetComponent<Graphic>();
            m_stateIcons[1] = transform.Find("icon2")?.gameObject?.GetComponent<Graphic>();
            m_stateIcons[2] = transform.Find("icon3")?.gameObject?.GetComponent<Graphic>();
        }
    }

    // Override DoStateTransition to handle mousedown on button
    protected override void DoStateTransition(Selectable.SelectionState state, bool instant)
    {
        // all logic here must not bother the editor editing behaviour
        if (Application.isPlaying)
        {
            // Runs before the base call, which then colors the label and icon children itself.
            for (int i = 1; i <= 3; ++i)
            {
                Graphic icon = m_stateIcons[i - 1];
                if (icon != null)
                {
                    icon.color = (state == SelectionState.Pressed) ? m_labelPressedColor : m_labelColor;
                }
            }
        }

        base.DoStateTransition(state, instant);
    }
}
