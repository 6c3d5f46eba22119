using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Extends UnityEngine.UI.Text with a loading indicator by adding up to 3 dots at the end.
/// Input: Set UI.Text value as desired and set animate = true. In OnDisable() set animate = false.
/// Note that the animation is not active in edit mode.
/// </summary>
public class Text3Dots : Text
{
    [HideInInspector] public bool animate;
    string m_textWithoutDots;

    public override string text {
        get {
            return base.text;
        }
        set {
            // The undotted text is kept so Update appends dots to it rather than to earlier dots.
            base.text = m_textWithoutDots = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        animate = true;
        m_textWithoutDots = base.text;
    }

    void Update()
    {
        if(Application.isPlaying && animate) {
            string text = m_textWithoutDots + " ";
            // Cycles 0 to 3 dots, two steps per second; e.g. at 1.7 s floor(3.4) % 4 gives 3 dots.
            int ndot = Mathf.FloorToInt(2f * Time.time) % 4;
            for(int i = 0; i < ndot; i++) {
                text += ".";
            }
            base.text = text;
        }
    }
}
