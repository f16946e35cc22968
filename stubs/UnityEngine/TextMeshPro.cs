// A stand-in of TextMeshPro, which ships with the Unity engine: a text keeps its string, colour
// and style.
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles
    {
        Normal = 0,
        Italic = 2
    }

    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";

        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
    }
}
