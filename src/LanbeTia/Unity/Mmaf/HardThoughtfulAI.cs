/*
 * Chooses skills one at a time for a hard computer fighter. WeightSkills gives own and opponent
 * filtered skills a weight through CalculateWeight, with a random flag, and links them with
 * LinkMoves. GetChoice turns each own holder into a choice weight, picks one holder, adds its
 * skill to m_Chosen and usually recurses over the other skills that still fit the stamina left.
 * GetStamina takes the cost of every chosen skill off the fighter's stamina, so each recursion
 * works with a smaller budget.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class HardThoughtfulAI : ThoughtfulAi
	{
		private const int OffenseStaminaThreshold = 2;
		private const int DefenseStaminaThreshold = 1;

		public override float KOSubHealthPercent { get { return 20; } }
		public override float BeforePercent { get { return 90; } }
		public override float AfterPercent { get { return 50; } }
		protected override float TimerMin { get { return 0.25f; } }
		protected override float TimerMax { get { return 0.3f; } }

		protected override void WeightSkills(List<Skill> myFiltered, List<Skill> oppFiltered)
		{
			// The holder lists are rebuilt on every call, so a recursive pass in GetChoice
			// replaces them with lists built from the remaining skills only.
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
			// Only counted in defence: the number of opponent skills that no own skill links to.
			// It later sets the chance of a 40-point penalty.
			var opponentNonFollow = 0;
			if(State == Category.Defence)
			{
				for(int a = 0; a < m_OpponentHolders.Count; a++)
				{
					if(m_OpponentHolders[a].Linked.Count == 0)
					{
						opponentNonFollow++;
					}
				}
			}

			for(int a = 0; a < m_MyHolders.Count; a++)
			{
				double chooseWeight = 0;
				var holder = m_MyHolders[a];

				// Worked offence example: an unlinked skill with value 6 and stamina 0 gets 100 +
				// 100 + 6 = 206, before the chosen-target, high-value and random extras.
				if(State == Category.Offence)
				{
					if(holder.Linked.Count == 0)
					{
						chooseWeight += 100;
					}
					if(holder.Skill.Stamina == 0)
					{
						chooseWeight += 100;
					}
					var totalValue = 0;
					for(int b = 0; b < holder.Linked.Count; b++)
					{
						totalValue += holder.Linked[b].Skill.Value;
						chooseWeight += m_MyHolders[a].Weight - m_MyHolders[a].Linked[b].Weight;
					}
					chooseWeight += holder.Skill.Value - totalValue;
					var opponentValue = 0;
					for(int b = 0; b < holder.Skill.Move.Targets.Count; b++)
					{
						// Only the first target that an already chosen skill also hits counts. On
						// a draw below 7 from GetRandom(0, 10) the value margin is added a second
						// time.
						var skill = AiFilter.HasTarget(m_Chosen, holder.Skill.Move.Targets[b]);
						if(skill != null)
						{
							if(Utilities.GetRandom(0, 10) < 7)
							{
								chooseWeight += holder.Skill.Value - totalValue;
							}
							opponentValue += skill.Value;
							break;
						}
					}
					// A combined value of 9 or more, this skill's plus the matched chosen skill's,
					// earns a random bonus.
					if(opponentValue + holder.Skill.Value >= 9)
					{
						chooseWeight += Utilities.GetRandom(0.5, 4);
					}
				}
				else
				{
					var totalValue = 0;
					for(int b = 0; b < holder.Linked.Count; b++)
					{
						totalValue += holder.Linked[b].Skill.Value;
						chooseWeight += holder.Weight - holder.Linked[b].Weight;
					}
					// With no linked skills the average is taken as zero, so the choice weight
					// stays a number.
					var average = holder.Linked.Count > 0 ? totalValue / (double)holder.Linked.Count : 0;
					chooseWeight += holder.Skill.Value - average;
					// With two or more links, this undoes the value-minus-average term added just
					// above: value 5 with a linked average of 7 adds -2 and then +2. Only the
					// weight differences remain.
					if(holder.Linked.Count > 1)
					{
						chooseWeight += average - holder.Skill.Value;
					}
					// Worked example: a linked average of 9 and skill value 4 gives a margin of 5,
					// below 9, so the random bonus applies.
					if(average >= 9 && average - holder.Skill.Value < 9)
					{
						chooseWeight += Utilities.GetRandom(1, 4);
					}
					// One unlinked opponent skill gives a 30 chance and two or more give 60 of
					// taking 40 off the weight.
					if(opponentNonFollow > 0)
					{
						var chance = 0;
						if(opponentNonFollow == 1)
						{
							chance = 30;
						}
						else
						{
							chance = 60;
						}
						var random = Utilities.GetRandom(0, 100);
						if(random < chance)
						{
							chooseWeight -= 40;
						}
					}
				}
				// Random jitter with the skill's own value as the upper bound.
				chooseWeight += Utilities.GetRandom(0, holder.Skill.Value);
				holder.SetChoiceWeight(chooseWeight);
			}

			var list = new List<Skill>();
			SkillWeightHolder chosenSkillHolder = null;
			if(m_MyHolders.Count > 0)
			{
				if(State == Category.Offence)
				{
					// Offence scans from the highest choice weight down. A free skill is taken at
					// once. Other skills need a weight above -3 and must pass a stamina test: a
					// skill costing at most 4 must leave at least 4; a skill of value 9 or more
					// must leave at least 1 or win a coin flip; any other must leave more than 2
					// or win a coin flip. If no skill passes, nothing is picked.
					m_MyHolders.Sort((x, y) => { return y.ChoiceWeight.CompareTo(x.ChoiceWeight); });
					for(int a = 0; a < m_MyHolders.Count; a++)
					{
						if(m_MyHolders[a].Skill.Stamina == 0)
						{
							chosenSkillHolder = m_MyHolders[a];
							break;
						}
						else if(m_MyHolders[a].ChoiceWeight > -3)
						{
							var stamina = GetStamina();
							var left = stamina - m_MyHolders[a].Skill.Stamina;
							if(m_MyHolders[a].Skill.Stamina <= 4 && left >= 4)
							{
								chosenSkillHolder = m_MyHolders[a];
								break;
							}
							else
							{
								var valueCheck = m_MyHolders[a].Skill.Value >= 9 ? true : false;
								if(valueCheck)
								{
									if(left >= 1 || Utilities.GetRandom(0, 10) < 5)
									{
										chosenSkillHolder = m_MyHolders[a];
										break;
									}
								}
								else
								{
									if(left > 2 || Utilities.GetRandom(0, 10) < 5)
									{
										chosenSkillHolder = m_MyHolders[a];
										break;
									}
								}
							}
						}
					}
				}
				else
				{
					// Defence takes the holder whose choice weight is closest to zero.
					m_MyHolders.Sort((x, y) => { return Mathf.Abs((float)x.ChoiceWeight).CompareTo(Mathf.Abs((float)y.ChoiceWeight)); });
					chosenSkillHolder = m_MyHolders[0];
				}

				if(State == Category.Offence)
				{
					// In offence, a failed scan is replaced by a random holder on a draw below 6,
					// and a successful pick is dropped on a draw below 1 from GetRandom(0, 25).
					if(chosenSkillHolder == null)
					{
						if(Utilities.GetRandom(0, 10) < 6)
						{
							chosenSkillHolder = m_MyHolders.GetRandom<SkillWeightHolder>();
						}
					}
					else if(Utilities.GetRandom(0, 25) < 1)
					{
						chosenSkillHolder = null;
					}
				}

				if(chosenSkillHolder != null)
				{
					m_Chosen.Add(chosenSkillHolder.Skill);
					// After a free skill, or on a draw below 8, the other skills are filtered by
					// ByStamina against the stamina left, re-weighted and chosen from again.
					// Recursion stops when no skill fits or the roll fails.
					if(Utilities.GetRandom(0, 10) < 8 || chosenSkillHolder.Skill.Stamina == 0)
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
