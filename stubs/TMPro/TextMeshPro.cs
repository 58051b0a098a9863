// Stand-in for TextMeshPro: the text components TextMeshPro (3D) and TextMeshProUGUI (UI) with their text, size, colour and alignment.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center }

    public abstract class TMP_Text : Graphic
    {
        string m_text = "";
        float m_fontSize = 36f;
        TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public TextAlignmentOptions alignment
        {
            get => m_textAlignment;
            set => m_textAlignment = value;
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
