/*
 * Shows a damage tint that holds a set alpha and slowly pulses 0.2 below it. Flash gives a
 * full-strength burst that then fades down into the same pulse.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageOverlay : MonoBehaviour
{
    private Image m_Overlay;

    private float m_Alpha;

    void Awake()
    {
        m_Overlay = GetComponentInChildren<Image>();
    }

    void Start()
    {
        // Ensure the overlay is sized correctly.
        UpdateOverlay(0F);
    }

    public void Flash()
    {
        m_Overlay.SetAlpha(1F);

        StopAllCoroutines();
        // The pulse starts from the stored level, so the full flash fades down to that level minus
        // 0.2 rather than staying at 1.
        StartCoroutine(PulseOverlay(m_Alpha));
    }

    public void UpdateOverlay(float alpha)
    {
        StopAllCoroutines();
        // Cancels running pulses and fades so that the new level replaces them; an alpha of zero
        // leaves no pulse.
        TweenExtensions.StopTweens<FadeTween>(this);
        m_Alpha = alpha;
        m_Overlay.SetAlpha(alpha);

        // Give the overlay a pulsing state if needed.
        if (alpha > 0F)
        {
            StopAllCoroutines();
            StartCoroutine(PulseOverlay(alpha));
        }
    }

    private System.Collections.IEnumerator PulseOverlay(float alpha)
    {
        const float Pulse = 4F;

        TweenExtensions.Create<FadeTween>(this, Pulse)
                       .Initialise(Mathf.Clamp01(alpha - 0.2F));

        yield return new WaitForSeconds(Pulse);

        TweenExtensions.Create<FadeTween>(this, Pulse)
                       .Initialise(Mathf.Clamp01(alpha));

        yield return new WaitForSeconds(Pulse);

        // Restarts the cycle, so the pulse repeats every eight seconds until UpdateOverlay gets
        // zero. For example, 0.5 swings between 0.3 and 0.5.
        UpdateOverlay(alpha);
    }
}
