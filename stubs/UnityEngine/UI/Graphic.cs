// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Image, RawImage): they keep what is set and draw nothing.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}
