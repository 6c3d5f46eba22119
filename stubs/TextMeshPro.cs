// Stand-in for TextMesh Pro (TMPro): a UI text with the members that the Jalterio scripts call.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : Object { }

    public class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36;
        public float lineSpacing { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
