/*
 * Base class for spawned effects. Stop destroys the object after m_CleanTime, and the m_Stopping
 * flag makes repeated Stop calls schedule that destruction only once.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class EffectHandler : MonoBehaviour
	{
		[SerializeField] protected float m_CleanTime;
		private bool m_Stopping;

		public virtual void Play()
		{

		}

		public virtual void Stop()
		{
			if (!m_Stopping)
			{
				m_Stopping = true;
				this.WaitFor(m_CleanTime, Clean);
			}
		}

		public void Clean()
		{
			StopAllCoroutines();
			Destroy(gameObject);
		}
	}
}
