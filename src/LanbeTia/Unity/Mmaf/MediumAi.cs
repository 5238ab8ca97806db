/*
 * Chooses a whole hand for medium difficulty. ChooseStrat builds the opponent's hand from the
 * opponent's current skills and stamina, compares each candidate with it, adds random noise to the
 * value weights and drops empty hands. It then bluffs with a base chance of 5, or weights, sorts
 * and picks a hand as the hardest AI does. The base ChooseStrat runs last.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class MediumAi : ComputerAi
	{
		public MediumAi() : base()
		{
			SetDifficulty(AiType.Medium);
		}

		protected override void ChooseStrat()
		{
			// The opponent hand is rebuilt on every call from the opponent's current skills and
			// stamina.
			m_OpponentHand = new HandPermutation();
			m_OpponentHand.Initialise(OpponentAi.Skills, OpponentAi.Fighter.Stamina, State, m_Info);
			for(int a = 0; a < m_Hands.Count; a++)
			{
				m_Hands[a].CompareAllHandsAgainstOpponent(m_OpponentHand);
				if(m_Hands[a].Skills.Count > 0)
				{
					// The noise lies between -Rand and +Rand from the info, so hands that score
					// close together can swap order.
					m_Hands[a].ApplyValueWeight(Utilities.GetRandom(-m_Info.Rand, m_Info.Rand));
					continue;
				}
				// Hands with no skills are removed, and the index steps back so the hand that
				// moves into this slot is not skipped.
				m_Hands.RemoveAt(a);
				a--;
			}

			CheckAdvantages();
			var chance = CheckBluff();
			var random = Utilities.GetRandom(0, 100);
			if(random <= chance)
			{
				m_Chosen = new List<Skill>();
			}
			else
			{
				var param = new List<Params>();
				var stamina = CheckStamina();
				if(State == Category.Defence)
				{
					param.Add(Params.BestBlock);
				}
				else
				{
					param.Add(Params.MaxDamage);
				}

				m_Hands = Weight(param, OpponentAi.Chosen, this);
				Pick(0, m_Info.PickRange);
			}

			base.ChooseStrat();
		}

		private int CheckBluff()
		{
			var noTargets = true;
			// A null Chosen list leaves noTargets true, so in defence the base chance becomes 100.
			if(OpponentAi.Chosen != null)
			{
				for(int a = 0; a < OpponentAi.Chosen.Count; a++)
				{
					for(int b = 0; b < m_Hands.Count; b++)
					{
						for(int c = 0; c < OpponentAi.Chosen[a].Move.Targets.Count; c++)
						{
							if(AiFilter.HasTarget(m_Hands[b].Skills, OpponentAi.Chosen[a].Move.Targets[c]) != null)
							{
								noTargets = false;
								break;
							}
						}
					}
				}
			}
			var baseChance = 5;
			if(noTargets && State == Category.Defence)
			{
				baseChance = 100;
			}
			var chance = AiFilter.GetBluffChance(m_Hands, OpponentAi, this.Fighter, State, baseChance, m_Info);
			return chance;
		}

		/// <summary>
		/// Both states use the same bands: 9 or more is AllStamina, 4 to 8 is SomeStamina and
		/// anything lower is LittleStamina.
		/// </summary>
		private Params CheckStamina()
		{
			if(State == Category.Defence)
			{
				if(Fighter.Stamina >= 9)
				{
					return Params.AllStamina;
				}
				else if(Fighter.Stamina < 9 && Fighter.Stamina >= 4)
				{
					return Params.SomeStamina;
				}
				else
				{
					return Params.LittleStamina;
				}
			}
			else
			{
				if(Fighter.Stamina >= 9)
				{
					return Params.AllStamina;
				}
				else if(Fighter.Stamina < 9 && Fighter.Stamina >= 4)
				{
					return Params.SomeStamina;
				}
				else
				{
					return Params.LittleStamina;
				}
			}
		}

		private List<HandPermutation> Weight(List<Params> parameters, List<Skill> opponentSkills, CombatAi ai)
		{
			for(int a = 0; a < m_Hands.Count; a++)
			{
				for(int b = 0; b < parameters.Count; b++)
				{
					if(parameters[b] == Params.AllStamina || parameters[b] == Params.LittleStamina || parameters[b] == Params.SomeStamina)
					{
						AiFilter.Stamina(m_Hands[a], parameters[b], m_Info);
					}
				}
				// Weights are combined for every hand before sorting, so the sort sees a current
				// MaxWeight.
				m_Hands[a].CombineWeights();
			}

			if(parameters.Contains(Params.BestBlock))
			{
				m_Hands = AiFilter.SortMaxBlockValue(m_Hands);
			}
			else if(parameters.Contains(Params.MaxDamage))
			{
				m_Hands = AiFilter.SortMaxDamageValue(m_Hands);
			}

			return m_Hands;
		}
	}
}
