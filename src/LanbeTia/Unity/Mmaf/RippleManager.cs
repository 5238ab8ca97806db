/*
 * Pools click ripple effects: Awake clones five prefab instances under this transform, all
 * inactive. FireRipple takes one from the pool, or reclaims the oldest active one when the pool is
 * empty, places it at the mouse and plays it. When playback finishes, the ripple goes back to the
 * pool.
 */
using UnityEngine;

using LanbeTia.Unity.Mmaf;

using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class RippleManager : MonoBehaviour
	{
		private void Awake()
		{
			m_Transform = transform.ToRect();

			m_Active = new List<RectTransform>();
			SpawnPool(5);
		}

		public void FireRipple()
		{
			// No ripple is fired while the game is paused with a time scale of zero.
			if (Time.timeScale > 0)
			{
				RectTransform rect = GetNextRipple();
				RectTransform particle = rect.FindRect("FxRipple");
				UiEffect mtf = particle.GetComponent<UiEffect>();

				particle.anchoredPosition = Input.mousePosition;			
				mtf.Play(() =>
				{
					// The check stops a ripple already returned by KillRipples from being added to
					// the pool a second time when its playback later ends.
					if (m_Active.Remove(rect))
						ReturnToPool(rect);
				});

				m_Active.Add(rect);
			}
		}

		public void KillRipples()
		{
			m_Active.ForEach(ReturnToPool);
			m_Active.Clear();
		}

		private void ReturnToPool(RectTransform rect)
		{
			rect.SetActive(false);
			m_Pool.Add(rect);
		}

		private RectTransform GetNextRipple()
		{
			List<RectTransform> from = m_Pool;

			// If we've run out, reclaim the earliest used ripple
			if (from.Count == 0)
				from = m_Active;

			// Active ripples are appended as they fire, so index 0 of m_Active is the oldest.
			RectTransform rect = from[0];

			rect.SetActive(true);			
			from.RemoveAt(0);

			return rect;
		}

		private void SpawnPool(int count)
		{
			m_Pool = new List<RectTransform>(count);
			for (int i = 0; i < count; ++i) 
				ReturnToPool(Utilities.Clone<RectTransform>(m_RipplePrefab, m_Transform));
		}

		#region Editor Fields

		[SerializeField]
		private GameObject m_RipplePrefab;

		#endregion

		private List<RectTransform> m_Active;
		private List<RectTransform> m_Pool;

		private RectTransform m_Transform;
	}
}
