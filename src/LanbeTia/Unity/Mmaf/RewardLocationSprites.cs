/*
 * Maps a RewardLocation to an inspector-assigned sprite.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class RewardLocationSprites
	{
		[SerializeField] private Sprite m_Level;
		[SerializeField] private Sprite m_Fight;
		[SerializeField] private Sprite m_Quests;
		[SerializeField] private Sprite m_Misc;

		public Sprite GetImage(RewardLocation location)
		{
			switch (location)
			{
				case RewardLocation.Level: return m_Level;
				case RewardLocation.Fight: return m_Fight;
				case RewardLocation.Quest: return m_Quests;
			}

			// Any location other than Level, Fight or Quest gets m_Misc, so unlisted locations
			// share the misc sprite instead of getting null.
			return m_Misc;
		}
	}
}
