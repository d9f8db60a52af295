// Stand-in for Unity's UI components (UnityEngine.UI): Graphic, Image, AspectRatioFitter, ScrollRect.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        /// <summary>
        /// Only stores the color; Unity also marks the graphic for redrawing.
        /// </summary>
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] private float m_FillAmount = 1;

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio = 1;
    }

    public class ScrollRect : MonoBehaviour
    {
        public bool horizontal = true;
    }
}
