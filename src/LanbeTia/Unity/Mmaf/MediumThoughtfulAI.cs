/*
 * Chooses skills one at a time for a medium computer fighter, with simpler scoring than the hard
 * version. WeightSkills weights and links own and opponent skills. GetChoice scores each own
 * holder from the link weights, picks one, adds it to m_Chosen and, with some chance, recurses
 * over the skills that still fit the stamina left. GetStamina gives the fighter's stamina minus
 * the cost of every chosen skill.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System;
	using System.Collections.Generic;

	public class MediumThoughtfulAI : ThoughtfulAi
	{
		private const int OffenseStaminaThreshold = 2;
		private const int DefenseStaminaThreshold = 1;

		public override float KOSubHealthPercent { get { return 40; } }
		public override float BeforePercent { get { return 90; } }
		public override float AfterPercent { get { return 35; } }
		protected override float TimerMin { get { return 0.25f; } }
		protected override float TimerMax { get { return 0.3f; } }

		protected override void WeightSkills(List<Skill> myFiltered, List<Skill> oppFiltered)
		{
			m_MyHolders = new List<SkillWeightHolder>();
			for(int a = 0; a < myFiltered.Count; a++)
			{
				m_MyHolders.Add(new SkillWeightHolder(myFiltered[a], myFiltered[a].CalculateWeight(m_Weights, true, Utilities.GetRandomBool())));
			}
			m_OpponentHolders = new List<SkillWeightHolder>();
			for(int a = 0; a < oppFiltered.Count; a++)
			{
				var skill = oppFiltered[a].CalculateWeight(m_Weights, true, Utilities.GetRandomBool());
				m_OpponentHolders.Add(new SkillWeightHolder(oppFiltered[a], skill));
			}
			LinkMoves();
		}

		protected override void GetChoice(List<Skill> oppFiltered)
		{
			for(int a = 0; a < m_MyHolders.Count; a++)
			{
				double chooseWeight = 0;
				// An unlinked skill starts from its own weight. Offence adds its weight minus each
				// linked weight; defence adds the linked weights and then subtracts its own
				// weight, so an unlinked skill in defence ends at 0.
				if(m_MyHolders[a].Linked.Count == 0)
				{
					chooseWeight = m_MyHolders[a].Weight;
				}
				for(int b = 0; b < m_MyHolders[a].Linked.Count; b++)
				{
					if(State == Category.Offence)
					{
						chooseWeight += m_MyHolders[a].Weight - m_MyHolders[a].Linked[b].Weight;
					}
					else
					{
						chooseWeight += m_MyHolders[a].Linked[b].Weight;
					}
				}
				if(State == Category.Defence)
				{
					chooseWeight -= m_MyHolders[a].Weight;
				}
				m_MyHolders[a].SetChoiceWeight(chooseWeight);
			}

			// True if any opponent skill has no linked own skill.
			var oppHasNoLinked = false;
			for(int a = 0; a < m_OpponentHolders.Count; a++)
			{
				if(m_OpponentHolders[a].Linked.Count == 0)
				{
					oppHasNoLinked = true;
				}
			}
			var list = new List<Skill>();
			SkillWeightHolder chosenSkillHolder = null;
			// Offence always goes on. Defence goes on if every opponent skill is linked, or on a
			// draw above 2 from GetRandom(0, 10); otherwise nothing is chosen this round.
			if(State == Category.Offence || Utilities.GetRandom(0, 10) > 2 || !oppHasNoLinked)
			{
				if(m_MyHolders.Count > 0)
				{
					if(State == Category.Offence)
					{
						m_MyHolders.Sort((x, y) => { return y.ChoiceWeight.CompareTo(x.ChoiceWeight); });
						for(int a = 0; a < m_MyHolders.Count; a++)
						{
							// Holders with a weight of -4 or below are passed over. The first one
							// above that is the only one tried: it is taken if more than 2 stamina
							// would be left or on a draw above 8 from GetRandom(0, 15), and the
							// loop ends either way.
							if(m_MyHolders[a].ChoiceWeight > -4)
							{
								if(GetStamina() - m_MyHolders[a].Skill.Stamina > 2 || Utilities.GetRandom(0, 15) > 8)
								{
									chosenSkillHolder = m_MyHolders[a];
									break;
								}
								else
								{
									break;
								}
							}
						}
					}
					else
					{
						// Defence takes the highest choice weight with no stamina test.
						m_MyHolders.Sort((x, y) => { return y.ChoiceWeight.CompareTo(x.ChoiceWeight); });
						chosenSkillHolder = m_MyHolders[0];
					}
				}

				if(chosenSkillHolder != null)
				{
					m_Chosen.Add(chosenSkillHolder.Skill);
					// Picking goes on with the remaining affordable skills only on a draw below 6.
					if(Utilities.GetRandom(0, 10) < 6)
					{
						for(int a = 0; a < m_MyHolders.Count; a++)
						{
							if(m_MyHolders[a] != chosenSkillHolder)
							{
								list.Add(m_MyHolders[a].Skill);
							}
						}
						list = list.ByStamina(GetStamina());
						if(list.Count > 0)
						{
							WeightSkills(list, oppFiltered);
							GetChoice(oppFiltered);
						}
					}
				}
			}
		}

		private int GetStamina()
		{
			var available = m_Fighter.Stamina;
			for(int a = 0; a < m_Chosen.Count; a++)
			{
				available -= m_Chosen[a].Stamina;
			}
			return available;
		}
	}
}
