/*
 * Styles a round label in the editor: OnValidate tints its two SVG images from the chosen vendor
 * colour and applies font, size, spacing and a dark or white text colour. At runtime the text
 * property reads and writes the child label.
 */
using UnityEngine;
using TMPro;

public class CircleLabel : MonoBehaviour
{
    public VendorColor.VColor buttonColor = VendorColor.VColor.YellowBtn;

    public bool         useDarkFontColor = true;
    public TMP_FontAsset
                        font;
    public float        fontSize = 20f;
    public float        lineSpacing = 0;

    public string text {
        get { return label.text; }
        set { label.text = value; }
    }

    // ==== private members ====

    private static Color _darkFontColor = new Color32(50, 50, 50, 255);

    TextMeshProUGUI m_label;
    /// <summary>
    /// Looked up on first use and cached, with inactive children included in the search.
    /// </summary>
    TextMeshProUGUI label {
        get {
            if (m_label == null)
                m_label = GetComponentInChildren<TextMeshProUGUI>(true);
            return m_label;
        }
    }

    // ==== callbacks ====

    void OnValidate()
    {
        // get components
        var images = GetComponentsInChildren<Unity.VectorGraphics.SVGImage>();
        // Relies on child order: the first SVG image is the background and gets the colour at 80%
        // opacity, and the second gets the full colour.
        var bgImage = images[0];
        var colImage = images[1];
        var label = GetComponentInChildren<TextMeshProUGUI>(true);
        var color = buttonColor.ToColor();

        var bgColor = color; bgColor.a = 0.8f;
        bgImage.color = bgColor;
        colImage.color = color;
        label.font = font;
        label.fontSize = fontSize;
        label.lineSpacing = lineSpacing;
        label.color = useDarkFontColor ? _darkFontColor : Color.white;
    }
}
