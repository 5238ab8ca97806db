/*
 * FighterLevel is one row of the fighter level table, holding a level number, an experience value
 * and reward ids. LinkRewards resolves those ids into Reward objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class FighterLevel
	{
		[SerializeField]
		private int m_Level;
		[SerializeField]
		private int m_Exp;
		[SerializeField]
		private List<string> m_Rewards;


		public List<Reward> Rewards
		{ 
			get;
			private set;
		}

		public int Level
		{
			get { return m_Level; }	
		}

		public int Exp
		{
			get { return m_Exp; }
		}

		public void LinkRewards(Dictionary<string, Reward> rewards)
		{
			// Rewards stays null until this runs. Any id missing from the dictionary throws
			// KeyNotFoundException.
			Rewards = m_Rewards.Extract (id => rewards [id]);
		}
	}
}
