// Stand-in for UIEffect (Coffee.UIExtensions): keeps the effect colour and factor that the scripts set.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIEffect : UnityEngine.EventSystems.UIBehaviour
    {
        [SerializeField] Color m_EffectColor = Color.white;
        [SerializeField] float m_ColorFactor = 1;
        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
        public float colorFactor { get => m_ColorFactor; set => m_ColorFactor = value; }
    }
}
