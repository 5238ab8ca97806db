/*
 * Tracks a fighter's stamina budget while skills for a turn are picked, and holds the skills that
 * were chosen. AddItem and RemoveItem move StaminaCount, and RemainingStamina is CurrentStamina
 * minus that count. ReduceStamina commits a spend and resets the count. Example: start 10, add
 * items costing 3 and 4, and 3 remains. ReduceStamina(7) then leaves CurrentStamina at 3 with the
 * count back at 0.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System.Collections.Generic;

	public class TurnTracker
	{
		public TurnTracker(int current, Category state)
		{
			ChosenSkills = new List<CombatSkill>();
			MaxAvailableStamina = current;
			CurrentStamina = current;
			StaminaCount = 0;
			MovesCount = 0;
			State = state;
		}

		public int RemainingStamina
		{
			get
			{
				return CurrentStamina - StaminaCount;
			}
		}

		public int MaxAvailableStamina
		{
			get;
			private set;
		}

		public int CurrentStamina
		{
			get;
			private set;
		}

		public int StaminaCount
		{
			get;
			private set;
		}

		public int ChosenSkillCount
		{
			get
			{
				return ChosenSkills.Count;
			}
		}

		public List<CombatSkill> ChosenSkills { get; private set; }

		public Category State
		{
			get;
			private set;
		}

		public int MovesCount
		{
			get;
			private set;
		}

		/// <summary>
		/// Replaces the chosen list with only the selected items. Each index is the item's position
		/// in the full list, so indexes can have gaps.
		/// </summary>
		public void SetSkills(List<CombatSkillItem> skills)
		{
			ChosenSkills = new List<CombatSkill>();
			for (int i = 0; i < skills.Count; i++)
			{
				if (skills[i].IsSelected)
				{
					ChosenSkills.Add(new CombatSkill(i, Skill.Clone(skills[i].Skill)));
				}
			}
		}

		/// <summary>
		/// Appends to the existing list instead of replacing it. Indexes restart at 0 for each
		/// call.
		/// </summary>
		public void SetSkills(List<Skill> skills)
		{
			for (int i = 0; i < skills.Count; i++)
			{
				ChosenSkills.Add(new CombatSkill(i, Skill.Clone(skills[i])));
			}
		}

		public List<Skill> GetSkills()
		{
			var skills = new List<Skill>();
			for (int i = 0; i < ChosenSkillCount; i++)
			{
				skills.Add(ChosenSkills[i].Skill);
			}

			return skills;
		}

		public void ReduceStamina(int stamina)
		{
			CurrentStamina -= stamina;
			MaxAvailableStamina = CurrentStamina;
			StaminaCount = 0;
		}

		public void AddItem(CombatSkillItem item)
		{
			StaminaCount += item.Skill.Stamina;
			MovesCount++;
		}

		public void AddItem(int stamina)
		{
			StaminaCount += stamina;
			MovesCount++;
		}

		public void RemoveItem(CombatSkillItem item)
		{
			StaminaCount -= item.Skill.Stamina;
			MovesCount--;
		}

		/// <summary>
		/// Caps the available maximum at what is left, without changing CurrentStamina or the
		/// count.
		/// </summary>
		public void BurnStamina()
		{
			MaxAvailableStamina = RemainingStamina;
		}
	}

	/// <summary>
	/// Pairs a skill with the slot index it was chosen from. TurnStamp counts distinct moves per
	/// turn by this index, and the constructor stores a Skill.Clone of the skill passed in.
	/// </summary>
	public class CombatSkill
	{
		public CombatSkill(int index, Skill skill)
		{
			Index = index;
			Skill = Skill.Clone(skill);
		}

		public int Index { get; private set; }

		public Skill Skill { get; set; }
	}
}
