/*
 * Holds three sprites assigned in the Unity inspector through SerializeField and hands back the
 * one for a leaderboard type with a switch.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class LeaderboardSprites
	{
		[SerializeField] private Sprite m_Leagues;
		[SerializeField] private Sprite m_Tournament;
		[SerializeField] private Sprite m_Friends;

		/// <summary>
		/// Unlisted board types return null.
		/// </summary>
		public Sprite GetImage(LeaderboardType type)
		{
			switch (type)
			{
				case LeaderboardType.Leagues: return m_Leagues;
				case LeaderboardType.Tournament: return m_Tournament;
				case LeaderboardType.Friends: return m_Friends;
			}

			return null;
		}
	}
}
