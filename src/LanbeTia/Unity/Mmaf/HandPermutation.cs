/*
 * Scores one candidate hand of skills for the computer fighter. Initialise copies the skills and
 * totals their value on each body part, their stamina cost and the effects of the hand's own
 * secondaries. CompareAllHandsAgainstOpponent then scores the hand against an opponent hand, body
 * part by body part and through both sides' secondaries. Weights build up in three separate
 * totals, value, stamina and secondary, which the Check methods and outside callers add to.
 * CombineWeights sums the three into MaxWeight. Initialise must run before any comparison, and
 * CombineWeights after the last weight change, because MaxWeight is a snapshot that does not
 * follow later changes.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class HandPermutation
	{
		public double ValueWeight { get; private set; }
		public double StaminaWeight { get; private set; }
		public double SecondaryWeight { get; private set; }
		public double MaxWeight { get; private set; }
		/// <summary>
		/// Sum of skill values on each body part this hand targets; every BodyPart key starts at
		/// zero, so lookups by any part never miss.
		/// </summary>
		public Dictionary<BodyPart, double> ActualValue { get; private set; }
		/// <summary>
		/// This hand's per-part value minus the opponent's, filled by GetResults with +=, so each
		/// comparison against an opponent adds its differences on top of earlier ones.
		/// </summary>
		public Dictionary<BodyPart, double> ActualResultValue { get; private set; }
		public List<Skill> Skills;
		public List<Skill> FreeSkills { get; private set; }
		public double FreeDamage { get; private set; }
		public int StaminaAvailable { get; private set; }
		public int StaminaCost { get; private set; }
		public int StaminaRemaining { get; private set; }
		private Category m_State;
		/// <summary>
		/// Total of all skill values in the hand, each skill counted once; HardestAi compares it
		/// with the opponent's health.
		/// </summary>
		public int MaxDamage;
		private AiInfo m_Info;

		/// <summary>
		/// Order matters: StaminaCost is zeroed first so that GetStaminaValues and
		/// GetSelfSecondaries add to a fresh total, and GetStaminaValues sets StaminaRemaining
		/// before GetSelfSecondaries reads it in the Overload case. Skills is a new list, so
		/// changes to the caller's list do not alter this hand.
		/// </summary>
		public void Initialise(List<Skill> skills, int staminaAvailable, Category state, AiInfo info)
		{
			m_Info = info;
			FreeSkills = new List<Skill>();
			ActualValue = Utilities.FillWithEnum<BodyPart, double>(0.0);
			ActualResultValue = Utilities.FillWithEnum<BodyPart, double>(0.0);
			StaminaCost = 0;
			Skills = new List<Skill>(skills);
			m_State = state;

			GetActualValue();
			GetStaminaValues(staminaAvailable);
			GetSelfSecondaries();
		}

		private void GetActualValue()
		{
			for(int a = 0; a < Skills.Count; a++)
			{
				for(int b = 0; b < Skills[a].Move.Targets.Count; b++)
				{
					// A skill with several targets adds its full value to each of them: a value-5
					// skill on head and body adds 5 to both parts, while MaxDamage counts it once.
					ActualValue[Skills[a].Move.Targets[b]] += Skills[a].Value;
				}
				MaxDamage += Skills[a].Value;
			}
		}

		private void GetStaminaValues(int available)
		{
			StaminaAvailable = available;
			for(int a = 0; a < Skills.Count; a++)
			{
				StaminaCost += Skills[a].Stamina;
			}
			// Negative when the hand costs more than the stamina available.
			StaminaRemaining = available - StaminaCost;
		}

		/// <summary>
		/// Stamina and Overload secondaries change only StaminaCost; StaminaRemaining keeps the
		/// value worked out before them. Critical, Combo and Feint add to SecondaryWeight instead.
		/// </summary>
		private void GetSelfSecondaries()
		{
			for(int a = 0; a < Skills.Count; a++)
			{
				var secondary = Skills[a].Secondary;
				if(secondary.Attribute != SecondaryType.None)
				{
					switch(secondary.Attribute)
					{
					case SecondaryType.Stamina: StaminaCost -= (int)(secondary.Value1 * m_Info.StaminaModifier); break;
					case SecondaryType.Overload: 
						// Overload raises the cost only when the stamina left, taken before any
						// secondary, is below the info's OverloadLevel.
						if(StaminaRemaining < m_Info.OverloadLevel)
						{
							StaminaCost += (int)(secondary.Value1 * m_Info.OverloadModifier);
						}
						break;
					// Worked example: Value1 20, Value2 3 and modifier 1 give 20 × 0.01 × 3 = 0.6.
					case SecondaryType.Critical: ApplySecondaryWeight(secondary.Value1 * 0.01 * secondary.Value2 * m_Info.CriticalModifier); break;
					// Worked example: Value1 2, skill value 6 and modifier 1 give 2 / 2.0 × 6 = 6.
					case SecondaryType.Combo: ApplySecondaryWeight(secondary.Value1 / 2.0 * Skills[a].Value * m_Info.ComboModifier); break;
					case SecondaryType.Feint: ApplySecondaryWeight(Skills[a].Value / 2 * m_Info.FeintModifier); break;
					case SecondaryType.Reinforce: break;
					}
				}
			}
		}

		/// <summary>
		/// GetResults must come first, because the Stun case in ApplyCounterSecondaries reads the
		/// ActualResultValue entries it fills.
		/// </summary>
		public void CompareAllHandsAgainstOpponent(HandPermutation opponentChosen)
		{
			GetResults(opponentChosen);
			ApplyOpponentSecondaries(opponentChosen);
			ApplyCounterSecondaries(opponentChosen);
		}

		private void GetResults(HandPermutation opponentHand)
		{
			foreach(var target in ActualValue.Keys)
			{
				// True when any of this hand's skills reports this part through HasTarget.
				var targeted = false;
				for(int a = 0; a < Skills.Count; a++)
				{
					if(Skills[a].HasTarget(target))
					{
						targeted = true;
						break;
					}
				}
				// Positive when this hand puts more value on the part than the opponent does: own
				// 4 against opponent 7 gives -3.
				var result = ActualValue[target] - opponentHand.ActualValue[target];
				ActualResultValue[target] += result;
				// In defence against a part the opponent attacks, the difference is scaled by
				// DefenseModifier.
				if(opponentHand.ActualValue[target] > 0 && m_State == Category.Defence)
				{
					if(ActualValue[target] > 0)
					{
						ApplyValueWeight(result * m_Info.DefenseModifier);
					}
					else
					{
						ApplyValueWeight(result * m_Info.DefenseModifier);
					}
					// An extra 3 is taken off when the opponent puts 7 or more on a part that no
					// own skill covers.
					if(opponentHand.ActualValue[target] >= 7 && !targeted)
					{
						ApplyValueWeight(-3);
					}
				}
				else if(opponentHand.ActualValue[target] <= 0 && m_State == Category.Defence)
				{
					if(!targeted && ActualValue[target] > 0)
					{
						ApplyValueWeight(m_Info.DefenseNoOffenseModifier);
					}
				}
				else if(opponentHand.ActualValue[target] > 0 && m_State == Category.Offence)
				{
					if(!targeted)
					{
						if(ActualValue[target] > 0)
						{
							ApplyValueWeight(result * m_Info.OffenseModifier);
						}
					}
					else
					{
						ApplyValueWeight(result * 2);
					}
				}
				else if(opponentHand.ActualValue[target] <= 0 && m_State == Category.Offence)
				{
					if(ActualValue[target] > 0)
					{
						ApplyValueWeight(ActualValue[target] * m_Info.OffenseModifier);
					}
				}
			}
		}

		/// <summary>
		/// For each own skill with a secondary, collects the opponent skill that AiFilter.HasTarget
		/// finds for each of its targets. The same opponent skill can appear once per shared
		/// target, so Counter and Harden can add their weight more than once.
		/// </summary>
		private void ApplyCounterSecondaries(HandPermutation hand)
		{
			for(int a = 0; a < Skills.Count; a++)
			{
				var skill = Skills[a];
				var secondary = skill.Secondary;
				if(secondary.Attribute != SecondaryType.None)
				{
					var similarities = new List<Skill>();
					for(int b = 0; b < skill.Move.Targets.Count; b++)
					{
						var opponentSkill = AiFilter.HasTarget(hand.Skills, skill.Move.Targets[b]);
						if(opponentSkill != null)
						{
							similarities.Add(opponentSkill);
						}
					}
					switch(secondary.Attribute)
					{
					case SecondaryType.Evade: if(similarities.Count > 0) ApplySecondaryWeight(secondary.Value1 * 0.05 * m_Info.CounterEvade); break;
					case SecondaryType.Counter:
						if(similarities.Count > 0)
						{
							for(int b = 0; b < similarities.Count; b++)
							{
								// Counter needs the opponent skill's value to be at most this
								// skill's; Harden below needs it strictly lower.
								if(similarities[b].Value <= skill.Value)
								{
									ApplySecondaryWeight(secondary.Value1 * m_Info.CounterCounter);
								}
							}
						}
						break;
					case SecondaryType.Harden:
						if(similarities.Count > 0)
						{
							for(int b = 0; b < similarities.Count; b++)
							{
								if(similarities[b].Value < skill.Value)
								{
									ApplySecondaryWeight(skill.Value * m_Info.CounterHarden);
								}
							}
						} break;
					// Stun ignores the matches and adds 3 × CounterStun for each target where this
					// hand came out ahead in GetResults.
					case SecondaryType.Stun: 
						for(int b = 0; b < skill.Move.Targets.Count; b++)
						{
							if(ActualResultValue[skill.Move.Targets[b]] > 0)
							{
								ApplySecondaryWeight(3 * m_Info.CounterStun);
							}
						}
						break;
					case SecondaryType.Submission: if(similarities.Count > 0) ApplySecondaryWeight(-0 * m_Info.CounterSubmission); break;
					// Standup shares the Takedown weight, and both apply whether or not any
					// opponent skill matches.
					case SecondaryType.Standup:
					case SecondaryType.Takedown: ApplySecondaryWeight(2 * m_Info.CounterTakedown); break;
					default: break;
					}
				}
			}
		}

		/// <summary>
		/// The opponent-side counterpart of ApplyCounterSecondaries: it matches each opponent
		/// secondary skill against this hand's skills. Evade, Counter and Harden subtract weight;
		/// the other cases add the modifier product, whose sign comes from m_Info.
		/// </summary>
		private void ApplyOpponentSecondaries(HandPermutation hand)
		{
			foreach(var skill in hand.Skills)
			{
				var secondary = skill.Secondary;
				if(secondary.Attribute != SecondaryType.None)
				{
					var similarities = new List<Skill>();
					for(int b = 0; b < skill.Move.Targets.Count; b++)
					{
						var opponentSkill = AiFilter.HasTarget(Skills, skill.Move.Targets[b]);
						if(opponentSkill != null)
						{
							similarities.Add(opponentSkill);
						}
					}
					switch(secondary.Attribute)
					{
					case SecondaryType.Critical: if(similarities.Count > 0) ApplySecondaryWeight(secondary.Value1 * 0.01 * secondary.Value2 * m_Info.OpponentCritical); break;
					case SecondaryType.Evade: if(similarities.Count > 0) ApplySecondaryWeight(-(secondary.Value1 * 0.05 * m_Info.OpponentEvade)); break;
					case SecondaryType.Combo: ApplySecondaryWeight(secondary.Value1 / 2.0 * skill.Value * m_Info.OpponentCombo); break;
					case SecondaryType.Counter:
						if(similarities.Count > 0)
						{
							for(int b = 0; b < similarities.Count; b++)
							{
								if(similarities[b].Value <= skill.Value)
								{
									ApplySecondaryWeight(-secondary.Value1 * m_Info.OpponentCounter);
								}
							}
						}
						break;
					case SecondaryType.Harden:
						if(similarities.Count > 0)
						{
							for(int b = 0; b < similarities.Count; b++)
							{
								if(similarities[b].Value < skill.Value)
								{
									ApplySecondaryWeight(-skill.Value * m_Info.OpponentHarden);
								}
							}
						} break;
					case SecondaryType.Stun: if(similarities.Count > 0) ApplySecondaryWeight(3 * m_Info.OpponentStun); break;
					case SecondaryType.Submission: if(similarities.Count > 0) ApplySecondaryWeight(10 * m_Info.OpponentSubmission); break;
					case SecondaryType.Standup:
					case SecondaryType.Takedown: ApplySecondaryWeight(2 * m_Info.OpponentTakedown); break;
					default: break;
					}
				}
			}
		}

		/// <summary>
		/// Returns true at the first target shared between any own skill and any opponent skill,
		/// and false when either hand is empty.
		/// </summary>
		public bool HasTargets(HandPermutation opponent)
		{
			for(int a = 0; a < Skills.Count; a++)
			{
				for(int b = 0; b < opponent.Skills.Count; b++)
				{
					for(int c = 0; c < opponent.Skills[b].Move.Targets.Count; c++)
					{
						if(Skills[a].Move.Targets.Contains(opponent.Skills[b].Move.Targets[c]))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// These Check methods add the weight to SecondaryWeight once per matching skill, so two
		/// matching skills add 2 × weight; CheckForTarget adds it once per matching target.
		/// </summary>
		public void CheckForDiscipline(List<Discipline> disc, int weight)
		{
			Skills.ForEach((Skill skill) => { if(disc.Contains(skill.Move.Discipline)) ApplySecondaryWeight(weight); });
		}

		public void CheckForId(List<string> id, int weight)
		{
			Skills.ForEach((Skill skill) => { if(id.Contains(skill.Move.Id)) ApplySecondaryWeight(weight); });
		}

		public void CheckForSecondary(List<SecondaryType> type, int weight)
		{
			Skills.ForEach((Skill skill) =>
				{
					var secondary = skill.Secondary;
					if(secondary.Attribute != SecondaryType.None)
					{
						if(type.Contains(secondary.Attribute)) ApplySecondaryWeight(weight);
					}
			});
		}

		public void CheckForTarget(List<BodyPart> target, int weight)
		{
			Skills.ForEach((Skill skill) =>
				{
					for(int a = 0; a < skill.Move.Targets.Count; a++)
					{
						if(target.Contains(skill.Move.Targets[a]))
						{
							ApplySecondaryWeight(weight);
						}
					}
				});
		}

		public void CheckValue(int value, int weight)
		{
			// The threshold is inclusive: a skill whose value equals the given value counts.
			Skills.ForEach((Skill skill) => { if(skill.Value >= value) ApplySecondaryWeight(weight); });
		}

		public void ApplyValueWeight(double weight)
		{
			ValueWeight += weight;
		}

		public void AbsValueWeight()
		{
			// Makes ValueWeight non-negative; the value passes through float, so it loses double
			// precision.
			ValueWeight = Mathf.Abs((float)ValueWeight);
		}

		public void ApplyStaminaWeight(double weight)
		{
			StaminaWeight += weight;
		}

		public void ApplySecondaryWeight(double weight)
		{
			SecondaryWeight += weight;
		}

		public void CombineWeights()
		{
			// Must be called again after any weight change, because MaxWeight is not kept up to
			// date on its own.
			MaxWeight = ValueWeight + StaminaWeight + SecondaryWeight;
		}

		public string GetValues(Color color)
		{
			// Value and stamina weights are formatted to one decimal place with "N1", and the
			// whole string is recoloured.
			return (ValueWeight.ToString("N1") + ", " + StaminaWeight.ToString("N1") + ", " + SecondaryWeight).Recolour(color);
		}
	}
}
