/*
 * On Awake, when the screen is wider than the fitter's aspect ratio, sets this RectTransform's
 * height to manualWidth divided by the screen aspect.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AspectRatioFitter))]
public class UIRootHelper : MonoBehaviour
{
    private AspectRatioFitter arf;
    public int manualWidth = 640;

    void Awake()
    {
        arf = GetComponent<AspectRatioFitter>();
        UpdateHeight();
    }

    void OnEnable()
    {
    }

    private void UpdateHeight()
    {
        float windowaspect = (float) Screen.width / Screen.height;
        // A screen as wide as the fitter's ratio or narrower leaves the height unchanged.
        if (windowaspect > arf.aspectRatio)
        {
            // A 2000x1000 screen gives aspect 2, so the height becomes 640 / 2 = 320.
            int height = (int) (manualWidth / windowaspect);
            RectTransform trans = (RectTransform) transform;
            if (trans.sizeDelta.y != height)
            {
                trans.sizeDelta = new Vector2(trans.sizeDelta.x, height);
            }
        }
    }
}
