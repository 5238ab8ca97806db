using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// The coach of each team, for messages the team sends. Teams come from the data, so each sprite
	/// is named after its team's id.
	/// </summary>
	[Serializable]
	public class MessageCoachSprites
	{
		[SerializeField] private List<Sprite> m_Coaches;

		/// <summary>
		/// A team without a sprite of its own returns null.
		/// </summary>
		public Sprite GetImage(Team team)
		{
			return m_Coaches.Find(s => s != null && s.name == team.Id);
		}
	}
}
