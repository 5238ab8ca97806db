/*
 * Tints the screen with a damage overlay whose alpha pulses. UpdateOverlay sets a base alpha and,
 * if it is above zero, starts a loop that fades 0.2 below it and back, four seconds each way;
 * Flash jumps to full alpha and then falls back into that pulse.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class DamageOverlay : MonoBehaviour
	{
		private Image m_Overlay;
		private float m_Alpha;

		private void Awake() { m_Overlay = GetComponentInChildren<Image>(); }
		private void Start() { UpdateOverlay(0f); }

		public void Flash()
		{
			m_Overlay.SetAlpha(1f);
			StopAllCoroutines();
			StartCoroutine(PulseOverlay(m_Alpha));
		}
		public void UpdateOverlay(float alpha)
		{
			StopAllCoroutines();
			this.StopTweens<FadeTween>();
			m_Alpha = alpha;
			m_Overlay.SetAlpha(alpha);

			if (alpha > 0f)
			{
				StopAllCoroutines();
				StartCoroutine(PulseOverlay(alpha));
			}
		}

		private IEnumerator PulseOverlay(float alpha)
		{
			float pulse = 4f;

			// Turn flash off.
			this.Create<FadeTween>(pulse).Initialise(Mathf.Clamp01(alpha - 0.2f));
			yield return new WaitForSeconds(pulse);

			// Turn flash on.
			this.Create<FadeTween>(pulse).Initialise(Mathf.Clamp01(alpha));
			yield return new WaitForSeconds(pulse);

			// Restarts the pulse, so it repeats until alpha is set to 0; e.g. 0.5 fades to 0.3 and
			// back again.
			UpdateOverlay(alpha);
		}
	}
}
