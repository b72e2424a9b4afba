// Stand-in for TextMesh Pro (TMPro): a text element that keeps its text and colour. Not the real product.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
