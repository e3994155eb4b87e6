// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro): they keep their text and look
// and draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public float fontSize = 36f;
        public int maxVisibleCharacters = 99999;

        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    // the text component for objects in the world rather than on a canvas
    public class TextMeshPro : TMP_Text
    {
    }
}
