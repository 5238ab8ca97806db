/*
 * Holds one inspector-assigned sprite per SecondaryType and returns it from GetImage through a
 * switch that has a case for each of the thirteen fields.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class SecondarySprites
	{
		[SerializeField] private Sprite m_Combo;
		[SerializeField] private Sprite m_Counter;
		[SerializeField] private Sprite m_Critical;
		[SerializeField] private Sprite m_Evade;
		[SerializeField] private Sprite m_Hold;
		[SerializeField] private Sprite m_Knockout;
		[SerializeField] private Sprite m_Overload;
		[SerializeField] private Sprite m_Reinforce;
		[SerializeField] private Sprite m_Stamina;
		[SerializeField] private Sprite m_Standup;
		[SerializeField] private Sprite m_Stun;
		[SerializeField] private Sprite m_Submission;
		[SerializeField] private Sprite m_Takedown;

		public Sprite GetImage(SecondaryType type)
		{
			switch (type)
			{
				case SecondaryType.Combo: return m_Combo;
				case SecondaryType.Counter: return m_Counter;
				case SecondaryType.Critical: return m_Critical;
				case SecondaryType.Evade: return m_Evade;
				case SecondaryType.Hold: return m_Hold;
				case SecondaryType.Knockout: return m_Knockout;
				case SecondaryType.Overload: return m_Overload;
				case SecondaryType.Reinforce: return m_Reinforce;
				case SecondaryType.Stamina: return m_Stamina;
				case SecondaryType.Standup: return m_Standup;
				case SecondaryType.Stun: return m_Stun;
				case SecondaryType.Submission: return m_Submission;
				case SecondaryType.Takedown: return m_Takedown;
			}

			// A SecondaryType with no case above falls back to the Critical sprite, so it shows
			// the same image as Critical rather than null. A new type therefore needs both a field
			// here and a case above, or it quietly uses this fallback.
			return m_Critical;
		}
	}
}
