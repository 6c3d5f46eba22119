/*
 * Drives a two-part round label, top and bottom, each with a caption, a value text and a pair of
 * coloured images. Serialized fields hold the values. Each public property stores its value and
 * pushes it to the matching child by index, and OnValidate pushes all fields at once in the
 * editor. Both paths depend on child order: labels 0 to 3 are top caption, top text, bottom
 * caption and bottom text, and images 0 to 3 are top background, top colour, bottom background and
 * bottom colour.
 */
using UnityEngine;
using TMPro;

public class CircleTimerLabel : MonoBehaviour
{

    [SerializeField]
    private string          m_topLabel = "TOP";
    [SerializeField]
    private string          m_topText = "0:00<size=50%>00</size>";
    [SerializeField]
    private VendorColor.VColor
                            m_topColor;
    [SerializeField]
    private string          m_bottomLabel = "BOTTOM";
    [SerializeField]
    private string          m_bottomText = "0:00<size=50%>00</size>";
    [SerializeField]
    private VendorColor.VColor
                            m_bottomColor;

    // ==== private members ====
    TextMeshProUGUI[]       m_labels;
    Unity.VectorGraphics.SVGImage[]
                            m_images;


    //
    // topColor & bottomColor setter/getter
    //
    public VendorColor.VColor topColor {
        get { return m_topColor; }
        set {
            m_topColor = value;
            SetColor(0, value);
        }
    }

    public VendorColor.VColor bottomColor {
        get { return m_bottomColor; }
        set {
            m_bottomColor = value;
            SetColor(2, value);
        }
    }

    //
    // [top|bottom]Label setter/getter
    //
    public string topLabel {
        get { return m_topLabel; }
        set { m_topLabel = value; SetLabel(0, value); }
    }

    public string topText {
        get { return m_topText; }
        set { m_topText = value; SetLabel(1, value); }
    }

    public string bottomLabel {
        get { return m_bottomLabel; }
        set { m_bottomLabel = value; SetLabel(2, value); }
    }

    public string bottomText {
        get { return m_bottomText; }
        set { m_bottomText = value; SetLabel(3, value); }
    }

    // ==== private methods ====

    private void SetLabel(int index, string value)
    {
        // Children, inactive ones included, are fetched on the first call and cached, so later
        // changes to the hierarchy are not seen.
        if (m_labels == null)
            m_labels = GetComponentsInChildren<TextMeshProUGUI>(true);

        m_labels[index].text = value;
    }

    /// <summary>
    /// index names the background image of a pair: index + 1 gets the full colour and index gets
    /// the same colour at 80% opacity. That is why topColor passes 0 and bottomColor passes 2.
    /// </summary>
    private void SetColor(int index, VendorColor.VColor value)
    {
        if (m_images == null)
            m_images = GetComponentsInChildren<Unity.VectorGraphics.SVGImage>(true);

        var color = value.ToColor();
        m_images[index + 1].color = color;
        color.a = 0.8f;
        m_images[index].color = color;
    }


    // ==== callbacks ====


    void OnValidate()
    {
        // get components
        var images = GetComponentsInChildren<Unity.VectorGraphics.SVGImage>();
        var topBgImage = images[0];
        var topColImage = images[1];
        var bottomBgImage = images[2];
        var bottomColImage = images[3];
        
        var labels = GetComponentsInChildren<TextMeshProUGUI>();
        var topLabel = labels[0];
        var topTextLabel = labels[1];
        var bottomLabel = labels[2];
        var bottomTextLabel = labels[3];

        var color = m_topColor.ToColor();
        topColImage.color = color;
        color.a = 0.8f;
        topBgImage.color = color;

        color = m_bottomColor.ToColor();
        bottomColImage.color = color;
        color.a = 0.8f;
        bottomBgImage.color = color;

        topLabel.text = m_topLabel;
        topTextLabel.text = m_topText;
        bottomLabel.text = m_bottomLabel;
        bottomTextLabel.text = m_bottomText;
    }
}
