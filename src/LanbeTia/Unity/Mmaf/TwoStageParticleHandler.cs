/*
 * Steps through a list of particle handlers, one per Play: each call plays the next handler and
 * stops the previous one. Only once the index passes the last handler does Stop arm the base
 * cleanup. ForceStop plays the last stage and makes Stop halt every handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LanbeTia.Unity.Mmaf
{
	public class TwoStageParticleHandler : EffectHandler
	{
		[SerializeField] private List<ParticleHandler> m_Handlers;
		private int m_Index;
		private bool m_Forced;

		public override void Play()
		{
			if (m_Index < m_Handlers.Count)
			{
				m_Handlers[m_Index].Play();
				Stop();
				++m_Index;
			}
		}

		public override void Stop()
		{
			if (m_Index - 1 >= 0 && m_Index - 1 < m_Handlers.Count && m_Handlers[m_Index - 1] != null)
				m_Handlers[m_Index - 1].Stop();

			if (m_Index >= m_Handlers.Count)
			{
				if (m_Forced)
				{
					for (int i = 0; i < m_Handlers.Count; i++)
					{
						if (m_Handlers[i] != null)
							m_Handlers[i].Stop();

					}
				}

				base.Stop();
			}
		}

		public void ForceStop()
		{
			m_Forced = true;
			m_Handlers[m_Handlers.Count - 1].Play();
			m_Index = 3;
			Stop();
		}
	}
}
