// Stand-in for UnityEngine.UI's graphics: Graphic (colour, RectTransform), Text (its string) and Image (sprite, fill, native size).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        string m_Text = "";

        /// <summary>Null reads back as an empty string, as in Unity.</summary>
        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class Image : Graphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        /// <summary>Sizes the RectTransform to the sprite's pixel size, scaled by 100 (the canvas's default reference pixels per
        /// unit) over the sprite's pixels per unit; does nothing without a sprite.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            float scale = 100f / m_Sprite.pixelsPerUnit;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width * scale, m_Sprite.rect.height * scale);
        }
    }
}
