/*
 * Makes the Image on this object blink. Alpha falls from 1 to 0 over one duration, then rises back
 * over the next, and this repeats. It restarts whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutImg : MonoBehaviour
{
    [SerializeField] private float duration = 0.5f;

    private Image img;
    private float time;

    void OnEnable()
    {
        img = GetComponent<Image>();
        time = 0f;
    }

    void Update()
    {
        time += Time.deltaTime;
        float phase = time / duration % 2f;
        Color color = img.color;
        // With duration 0.5, at time 0.75 the phase is 1.5, so alpha is 0.5 and rising.
        color.a = phase < 1f ? 1f - phase : phase - 1f;
        img.color = color;
    }
}
