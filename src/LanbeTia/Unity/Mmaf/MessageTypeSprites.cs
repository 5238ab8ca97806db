/*
 * Holds one inspector-assigned sprite per listed message type, serialized through SerializeField
 * on a Serializable class. GetImage returns the matching one with a switch and falls through to
 * null for any other type.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class MessageTypeSprites
	{
		[SerializeField] private Sprite m_Accolade;
		[SerializeField] private Sprite m_Challenge;
		[SerializeField] private Sprite m_Friend;
		[SerializeField] private Sprite m_Revenge;
		[SerializeField] private Sprite m_Tournament;
		[SerializeField] private Sprite m_League;
		[SerializeField] private Sprite m_TournamentOver;
		[SerializeField] private Sprite m_Welcome;
		[SerializeField] private Sprite m_Cheat;
		[SerializeField] private Sprite m_Info;
		[SerializeField] private Sprite m_Reward;
		[SerializeField] private Sprite m_BrokenReward;

		/// <summary>
		/// Discipline messages show their team's coach (MessageCoachSprites) instead, so they and
		/// any unlisted type return null.
		/// </summary>
		public Sprite GetImage(MessageAreaType type)
		{
			// Each listed type has its own field, so a new message type needs both a serialized
			// field and a case here. Otherwise it returns null.
			switch (type)
			{
				case MessageAreaType.Accolade: return m_Accolade;
				case MessageAreaType.Challenge: return m_Challenge;
				case MessageAreaType.Friend: return m_Friend;
				case MessageAreaType.Revenge: return m_Revenge;
				case MessageAreaType.Tournament: return m_Tournament;
				case MessageAreaType.League: return m_League;
				case MessageAreaType.TournamentOver: return m_TournamentOver;
				case MessageAreaType.Welcome: return m_Welcome;
				case MessageAreaType.Cheat: return m_Cheat;
				case MessageAreaType.Info: return m_Info;
				case MessageAreaType.Reward: return m_Reward;
				case MessageAreaType.BrokenReward: return m_BrokenReward;
			}

			return null;
		}
	}
}
