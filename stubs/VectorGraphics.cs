// Stand-in for Unity's Vector Graphics package (Unity.VectorGraphics): an SVG image is a plain UI graphic here.
namespace Unity.VectorGraphics
{
    public class SVGImage : UnityEngine.UI.Graphic { }
}
