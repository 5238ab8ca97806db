/*
 * Tracks one fighter's combat effects: stamina modifiers, stun, counter, cage position, KO and
 * submission flags, and per-body-part damage that turns into a weakness. Damage to head, torso or
 * leg builds up until it reaches WeaknessTrigger; the part is then marked weak and its damage is
 * capped at the trigger. Combine merges another instance into this one, and ClearTurnBasedEffects
 * resets what lasts a single turn. Weaknesses persist until HealAllWeaknesses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class ResultEffects
	{
		/// <summary>
		/// Body parts that can become weak; the weakness dictionaries are keyed by exactly these,
		/// so a lookup for any other part throws KeyNotFoundException.
		/// </summary>
		public static readonly List<BodyPart> Weaknesses = new List<BodyPart>()
		{
			BodyPart.Head, BodyPart.Torso, BodyPart.Leg
		};
		
		public const int WeaknessTrigger = 9;
		
		public int Overload { get; set; }
		public int Stun { get; set; }
		public int Stamina { get; set; }
		
		public CagePosition Position { get; private set; }
		
		public int Counter { get; set; }
		
		public bool BeenKoed { get; set; }
		public bool BeenSubmit { get; set; }
		
		public bool KOAvailable { get; set; }
		public bool KOSuccess { get; set; }
		
		private Dictionary<BodyPart, int> m_TargetDamage;
		
		private Dictionary<BodyPart, bool> m_Weaknesses;
		private Dictionary<BodyPart, int> m_WeaknessCounts;
		
		public ResultEffects()
		{
			Overload = 0;
			Stun = 0;
			Stamina = 0;
			Position = CagePosition.None;
			
			Counter = 0;
			
			BeenKoed = false;
			BeenSubmit = false;
			
			KOAvailable = false;
			
			m_TargetDamage = new Dictionary<BodyPart, int>();
			m_TargetDamage.Add(BodyPart.Head, 0);
			m_TargetDamage.Add(BodyPart.Torso, 0);
			m_TargetDamage.Add(BodyPart.Leg, 0);
			
			m_Weaknesses = new Dictionary<BodyPart, bool>(Weaknesses.Count);
			m_WeaknessCounts = new Dictionary<BodyPart, int>(Weaknesses.Count);
			
			for (int i = 0; i < Weaknesses.Count; ++i)
			{
				m_Weaknesses.Add(Weaknesses[i], false);
				m_WeaknessCounts.Add(Weaknesses[i], 0);
			}
		}
		
		/// <summary>
		/// Numeric effects add up and position is taken only when the other instance sets one. KO
		/// and submission flags stay true once set, while KOAvailable and KOSuccess are simply
		/// overwritten by the other instance's values.
		/// </summary>
		public void Combine(ResultEffects addedEffects)
		{
			Overload += addedEffects.Overload;
			Stun += addedEffects.Stun;
			Stamina += addedEffects.Stamina;
			
			if (addedEffects.Position != CagePosition.None)
			{
				Position = addedEffects.Position;
			}
			
			Counter += addedEffects.Counter;
			
			if (BeenKoed == false)
			{
				BeenKoed = addedEffects.BeenKoed;
			}
			
			if (BeenSubmit == false)
			{
				BeenSubmit = addedEffects.BeenSubmit;
			}
			
			KOAvailable = addedEffects.KOAvailable;
			KOSuccess = addedEffects.KOSuccess;
			
			m_TargetDamage[BodyPart.Head] += addedEffects.m_TargetDamage[BodyPart.Head];			
			m_TargetDamage[BodyPart.Torso] += addedEffects.m_TargetDamage[BodyPart.Torso];			
			m_TargetDamage[BodyPart.Leg] += addedEffects.m_TargetDamage[BodyPart.Leg];
			
			// Summed damage is capped as in AddTargetDamage, so 6 plus 5 marks the part weak and
			// stores 9.
			if (m_TargetDamage[BodyPart.Head] >= WeaknessTrigger)
			{
				SetWeakness(BodyPart.Head, true);
				m_TargetDamage[BodyPart.Head] = WeaknessTrigger;
			}
			
			if (m_TargetDamage[BodyPart.Torso] >= WeaknessTrigger)
			{
				SetWeakness(BodyPart.Torso, true);
				m_TargetDamage[BodyPart.Torso] = WeaknessTrigger;
			}
			
			if (m_TargetDamage[BodyPart.Leg] >= WeaknessTrigger)
			{
				SetWeakness(BodyPart.Leg, true);
				m_TargetDamage[BodyPart.Leg] = WeaknessTrigger;
			}
			
			// Weakness flags are OR-merged; the other instance's weakness counts are not added,
			// and only this instance's counts rise through SetWeakness above.
			List<BodyPart> parts = addedEffects.m_Weaknesses.Keys.ToList();
			for (int i = 0; i < parts.Count; ++i)
			{
				if (m_Weaknesses[parts[i]] == false)
				{
					m_Weaknesses[parts[i]] = addedEffects.m_Weaknesses[parts[i]];
				}
			}
		}
		
		/// <summary>
		/// Returns the damage beyond the trigger, clamped to 0–100: with 7 stored, adding 5 makes
		/// 12, returns 3, marks the part weak and stores 9.
		/// </summary>
		public int AddTargetDamage(int value, BodyPart target)
		{
			int leftOver = 0;
			
			m_TargetDamage[target] += value;
			
			leftOver = Mathf.Clamp(m_TargetDamage[target] - WeaknessTrigger, 0, 100);
			
			if (m_TargetDamage[target] >= WeaknessTrigger)
			{
				SetWeakness(target, true);
				m_TargetDamage[target] = WeaknessTrigger;
			}
			
			return leftOver;
		}
		
		public void ApplyKO(Skill skill)
		{
			if (skill.HasSecondary(SecondaryType.Submission))
			{
				BeenSubmit = true;
			}
			else
			{
				BeenKoed = true;
			}
		}
		
		/// <summary>
		/// Position, KO flags and weaknesses survive this reset; stored target damage starts again
		/// from zero each turn.
		/// </summary>
		public void ClearTurnBasedEffects()
		{
			Stun = 0;
			Counter = 0;
			
			m_TargetDamage[BodyPart.Head] = 0;			
			m_TargetDamage[BodyPart.Torso] = 0;			
			m_TargetDamage[BodyPart.Leg] = 0;
			
			ClearStaminaModifier();
		}

		public bool GetWeakness(BodyPart part)
		{
			return m_Weaknesses[part];
		}
		
		public List<BodyPart> GetWeaknesses()
		{
			List<BodyPart> list = new List<BodyPart>();
			
			foreach (BodyPart part in m_Weaknesses.Keys)
			{
				if (m_Weaknesses[part] == true)
				{
					list.Add(part);
				}
			}
			
			return list;
		}
		
		public int GetWeaknessCount()
		{
			int count = 0;
			
			for (int i = 0; i < Weaknesses.Count; ++i)
			{
				if (m_Weaknesses[Weaknesses[i]] == true)
				{
					count++;
				}
			}
			
			return count;
		}
		
		public int GetWeaknessCount(BodyPart part)
		{
			return m_WeaknessCounts[part];
		}

		/// <summary>
		/// The count rises on every call, even when the part was already weak or state is false.
		/// </summary>
		public void SetWeakness(BodyPart part, bool state)
		{
			m_Weaknesses[part] = state;
			m_WeaknessCounts[part]++;
		}
		
		public bool HasWeakness()
		{
			foreach (bool weakness in m_Weaknesses.Values)
			{
				if (weakness)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Resets both flags and counts, unlike ClearTurnBasedEffects, which leaves them alone.
		/// </summary>
		public void HealAllWeaknesses()
		{
			m_Weaknesses[BodyPart.Head] = false;
			m_Weaknesses[BodyPart.Torso] = false;
			m_Weaknesses[BodyPart.Leg] = false;
			m_WeaknessCounts[BodyPart.Head] = 0;
			m_WeaknessCounts[BodyPart.Torso] = 0;
			m_WeaknessCounts[BodyPart.Leg] = 0;
		}
		
		public void ClearStaminaModifier()
		{
			Overload = 0;
			Stamina = 0;
		}
		
		public void SetPosition(CagePosition pos)
		{
			Position = pos;
		}
	}
}
