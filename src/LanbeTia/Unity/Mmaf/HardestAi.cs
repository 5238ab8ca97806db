/*
 * Chooses a whole hand for the hardest difficulty. ChooseStrat compares every candidate hand with
 * m_OpponentHand, boosts hands that can knock out or clearly win a body part, and then rolls
 * against a bluff chance. A bluff leaves m_Chosen empty. Otherwise the hands' weights are
 * combined, the hands are sorted for blocking or for damage, and Pick chooses within the info's
 * PickRange. The base ChooseStrat runs last on both paths.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System.Collections.Generic;
	using UnityEngine;

	public class HardestAi : ComputerAi
	{
		public HardestAi()
			: base()
		{
			SetDifficulty(AiType.Hardest);
		}

		protected override void ChooseStrat()
		{
			// The comparison must come first, because CheckOffenseConditions reads the
			// ActualResultValue entries it fills.
			for(int a = 0; a < m_Hands.Count; a++)
			{
				m_Hands[a].CompareAllHandsAgainstOpponent(m_OpponentHand);
			}

			var offenseCondition = CheckOffenseConditions();

			var chance = CheckBluff(offenseCondition);
			var random = Utilities.GetRandom(0, 100);
			if(random <= chance)
			{
				m_Chosen = new List<Skill>();
			}
			else
			{
				var param = new List<Params>();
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

		private int CheckBluff(bool offenseCondition)
		{
			// Stays true only if no candidate hand has a skill on any target of any skill the
			// opponent chose.
			var noTargets = true;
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
			var baseChance = m_Info.BluffBase;
			// In defence with nothing able to meet the opponent's targets, the base chance becomes
			// 100 before GetBluffChance works from it.
			if(noTargets && State == Category.Defence) 
			{ 
				baseChance = 100;
			}
			var chance = AiFilter.GetBluffChance(m_Hands, OpponentAi, Fighter, State, baseChance, m_Info);
			// When an offence condition held, the chance falls back to BluffBase, and the
			// GetBluffChance result is discarded.
			if(offenseCondition)
			{
				chance = m_Info.BluffBase;
			}
			return chance;
		}

		private bool CheckOffenseConditions()
		{
			var conditionMet = false;
			if(State == Category.Offence)
			{
				for(int a = 0; a < m_Hands.Count; a++)
				{
					// A hand whose total value reaches the opponent's health gains 10, and it
					// gains 5 more for each body part it wins by 7 or more.
					if(m_Hands[a].MaxDamage >= OpponentAi.Fighter.Health)
					{
						m_Hands[a].ApplyValueWeight(10);
						conditionMet = true;
					}
					foreach(var key in m_Hands[a].ActualResultValue.Keys)
					{
						if(m_Hands[a].ActualResultValue[key] >= 7)
						{
							m_Hands[a].ApplyValueWeight(5);
							conditionMet = true;
						}
					}
				}
			}
			return conditionMet;
		}

		/// <summary>
		/// The two states use different bounds: defence needs stamina strictly above the upper
		/// bound for AllStamina, while offence accepts stamina equal to its upper bound.
		/// </summary>
		private Params CheckStamina()
		{
			if(State == Category.Defence)
			{
				if(Fighter.Stamina > m_Info.DefenseStaminaUpper)
				{
					return Params.AllStamina;
				}
				else if(Fighter.Stamina <= m_Info.DefenseStaminaUpper && Fighter.Stamina > m_Info.DefenseStaminaLower)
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
				if(Fighter.Stamina >= m_Info.OffenseStaminaUpper)
				{
					return Params.AllStamina;
				}
				else if(Fighter.Stamina < m_Info.OffenseStaminaUpper && Fighter.Stamina >= m_Info.OffenseStaminaLower)
				{
					return Params.SomeStamina;
				}
				else
				{
					return Params.LittleStamina;
				}
			}
		}

		/// <summary>
		/// Stamina parameters go through AiFilter.Stamina, and every hand's weights are combined
		/// before sorting, so MaxWeight is current when the sort runs.
		/// </summary>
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
