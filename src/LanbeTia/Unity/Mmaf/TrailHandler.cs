/*
 * Initialise sets the clean time and arms the base timer straight away, so the trail object is
 * destroyed that many seconds later. Stop disables its trails first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace LanbeTia.Unity.Mmaf
{
	public class TrailHandler : EffectHandler
	{
		private List<TrailRenderer> m_Trails;

		private void Awake()
		{
			m_Trails = GetComponentsInChildren<TrailRenderer>().ToList();
		}

		public void Initialise(float time)
		{
			m_CleanTime = time;
			LongStop();
		}

		public override void Stop()
		{
			m_Trails.ForEach(t => t.enabled = false);
			base.Stop();
		}

		public void LongStop()
		{
			base.Stop();
		}
	}
}
