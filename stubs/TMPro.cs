// Stand-in for TextMesh Pro's UI text and the UnityEngine.UI graphic it derives from: a plain
// holder of what the text would show (string, colour, enabled flag, position), for the host to report.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }
}
