/*
 * Drives every child ParticleSystem. Play starts them and already arms the base cleanup timer, so
 * a later Stop only halts and deactivates the systems before that same delayed destruction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class ParticleHandler : EffectHandler
	{
		protected List<ParticleSystem> m_Systems;

		private void Awake()
		{
			m_Systems = GetComponentsInChildren<ParticleSystem>().ToList();
		}

		public override void Play()
		{
			m_Systems.ForEach(s => s.Play());
			LongStop();
			base.Play();
		}

		public override void Stop()
		{
			m_Systems.ForEach(s => s.Stop());
			m_Systems.ForEach(s => s.SetActive(false));
			base.Stop();
		}

		public void LongStop()
		{
			base.Stop();
		}
	}
}
