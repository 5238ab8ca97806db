/*
 * Each frame, once no child particle system is alive, calls Stop, which schedules destruction
 * after the clean time.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class ParticleDestroyer : ParticleHandler
	{
		private void Update()
		{
			var clean = true;
			for (int i = 0; i < m_Systems.Count; i++)
			{
				if (m_Systems[i].IsAlive())
				{
					clean = false;
					break;
				}
			}

			if (clean)
			{
				Stop();
			}
		}
	}
}
