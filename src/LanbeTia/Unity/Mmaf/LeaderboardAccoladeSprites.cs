/*
 * Holds three sprites assigned in the Unity inspector through SerializeField and hands back the
 * one for an accolade type with a switch.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class LeaderboardAccoladeSprites
	{
		[SerializeField] private Sprite m_Streak;
		[SerializeField] private Sprite m_Favour;
		[SerializeField] private Sprite m_Health;

		/// <summary>
		/// Unlisted accolade types return null.
		/// </summary>
		public Sprite GetImage(LeaderboardAccoladeType type)
		{
			switch (type)
			{
				case LeaderboardAccoladeType.Streak: return m_Streak;
				case LeaderboardAccoladeType.Favour: return m_Favour;
				case LeaderboardAccoladeType.Health: return m_Health;
			}

			return null;
		}
	}
}
