/*
 * Extends Button so that a child "frame" object, "icon" and "label" graphics and an optional
 * UIEffect pulse are recolored each time the selection state changes. When the device listener
 * reports a new device, the ColorTint color block is rebuilt. All colors go through GetColor,
 * which picks the LANTELIN palette or the default vendor palette based on
 * VendorColor.UseLANTELINScheme(LANTELINAsDefault). Start caches the children and registers the
 * listener only in play mode, and OnDestroy unregisters it. DoStateTransition passes each state to
 * OnUpdateState before the base class applies its own transition.
 */
using UnityEngine;
using UnityEngine.UI;

using Coffee.UIExtensions;

/// <summary>
/// Specializes UI.Button with LANTELIN colors. LANTELIN supports platform independent colors.
/// </summary>
public class LANTELINButton : Button
{
    /// <summary>
    /// Give this button a ghost style.
    /// </summary>
    public bool isGhostButton;
    /// <summary>
    /// If button is not ghosted: Invert label color 1) do not use vendors label color, 2) set color to black if not pressed.
    /// </summary>
    public bool invertLabelColor;
    /// <summary>
    /// Lets the button's colors come from LANTELIN, not vendor, when it gets pressed
    /// </summary>
    public bool LANTELINAsDefault;

    /// <summary>
    /// These are looked up by child name in Start and stay null if a child or component is missing,
    /// so every use below checks for null first.
    /// </summary>
    GameObject m_frame;
    Graphic m_icon, m_label;
    UIEffect m_effect;

    protected override void Start()
    {
        base.Start();
        // In edit mode nothing is cached or registered, and DoStateTransition also skips
        // OnUpdateState, so the children keep their authored colors.
        if(Application.isPlaying) {
            m_frame = transform.Find("frame")?.gameObject;
            m_icon = transform.Find("icon")?.gameObject?.GetComponent<Graphic>();
            m_label = transform.Find("label")?.gameObject?.GetComponent<Graphic>();
            m_effect = GetComponent<UIEffect>();
            // From here on OnDeviceChanged runs on device changes until OnDestroy removes it.
            GameEngine.Instance.AddDeviceListener(OnDeviceChanged, true);
        }
    }
    
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        if(Application.isPlaying) {
            OnUpdateState(state);
        }
        base.DoStateTransition(state, instant);
    }

    void OnUpdateState(SelectionState state)
    {
        // This stays null for Disabled, for ghost buttons and when there is no UIEffect, and a
        // null value ends with colorFactor set to 0 below.
        Color? pulseColor = null;
        switch(state) {
            case SelectionState.Pressed:
                if(m_frame != null) {
                    m_frame.SetActive(false);
                }
                if(m_icon != null) {
                    m_icon.color = Color.white;
                }
                if(m_label != null) {
                    // On press the label turns white, or black when invertLabelColor is set,
                    // whatever the palette.
                    m_label.color = invertLabelColor ? Color.black : Color.white;
                }
                if(m_effect != null) {
                    if(!isGhostButton) {
                        pulseColor = GetColor(VendorColor.VColor.Down);
                    }
                }
                break;
            case SelectionState.Disabled:
                if(m_frame != null) {
                    m_frame.SetActive(false);
                }
                if(m_icon != null) {
                    m_icon.color = Color.gray;
                }
                if(m_label != null) {
                    m_label.color = Color.gray;
                }
                break;
            default:
                if(m_frame != null) {
                    m_frame.SetActive(true);
                }
                if(m_icon != null) {
                    m_icon.color = isGhostButton ? Color.black : GetColor(VendorColor.VColor.Icon);
                }
                if(m_label != null) {
                    // A ghost button always gets a black label, and in the default states a black
                    // icon too.
                    m_label.color = invertLabelColor || isGhostButton ? Color.black : GetColor(VendorColor.VColor.Text);
                }
                if(m_effect != null) {
                    if(!isGhostButton) {
                        pulseColor = GetColor(VendorColor.VColor.Normal);
                    }
                }
                break;
        }
        if(m_effect != null) {
            // Under the LANTELIN scheme the vendor pulse is dropped entirely, so the effect's
            // color is switched off instead of being tinted.
            if(VendorColor.UseLANTELINScheme(LANTELINAsDefault)) {
                pulseColor = null;
            }
            if(pulseColor != null) {
                m_effect.effectColor = pulseColor.Value;
            }
            // A factor of 1 applies effectColor at full strength and 0 disables the color effect;
            // effectColor is left unchanged in that case.
            m_effect.colorFactor = pulseColor != null ? 1 : 0;
        }
    }
    
    void OnDeviceChanged(LANTELINDevice device)
    {
        // Other transition modes keep their inspector settings; only the child recoloring below
        // still runs.
        if(transition == Transition.ColorTint) {
            Color normal = isGhostButton ? Color.white : GetColor(VendorColor.VColor.Normal);
            Color pressed = isGhostButton ? GetColor(VendorColor.VColor.GhostDown) : GetColor(VendorColor.VColor.Down);
            ColorBlock cb = colors;
            cb.normalColor = normal;
            // Highlighted and selected reuse the normal color, so hovering or keyboard selection
            // gives no visible tint change.
            cb.highlightedColor = normal;
            cb.pressedColor = pressed;
            cb.selectedColor = normal;
            // The disabled color is a fixed light gray, independent of vendor and ghost style.
            cb.disabledColor = new Color32(192, 192, 192, 255);
            colors = cb;
        }
        // This reapplies the current state right away so the children pick up the new device's
        // palette without waiting for the next transition.
        OnUpdateState(currentSelectionState);
    }

    Color GetColor(VendorColor.VColor color)
    {
        // This is the same scheme test as in OnUpdateState, so child colors and pulse suppression
        // always agree.
        if(VendorColor.UseLANTELINScheme(LANTELINAsDefault)) {
            return color.ToColor(LANTELINDevice.VENDOR_LANTELIN);
        } else {
            return color.ToColor();
        }
    }

    protected override void OnDestroy()
    {
        // WARNING: This gets called when e.g. the scene ends!
        if(GameEngine.HasInstance) {
            // The HasInstance check keeps teardown from touching GameEngine.Instance after the
            // engine is already gone.
            GameEngine.Instance.RemoveDeviceListener(OnDeviceChanged);
        }
        base.OnDestroy();
    }
}
