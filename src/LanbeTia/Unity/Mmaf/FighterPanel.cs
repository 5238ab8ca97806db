/*
 * Manages a fighter's skill cards and status panel in combat. Awake gathers the card in each
 * "Skills" child, and CombatSkill.Index picks a slot in that list. InitialiseSkills fills the
 * slots, and later calls update, highlight, enable by stamina, move or reset the same cards.
 * Health and stamina go to the CombatStatusPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class FighterPanel : MonoBehaviour
	{
		private List<CombatSkillItem> m_SkillSlots;

		public List<CombatSkillItem> SkillSlots { get { return m_SkillSlots; } }
		public CombatStatusPanel Profile { get; private set; }

		private void Awake()
		{
			List<RectTransform> skills = transform.FindComponents<RectTransform>("Skills");
			m_SkillSlots = skills.Extract(s => s.GetComponentInChildren<CombatSkillItem>());
			Profile = transform.GetComponentInChildren<CombatStatusPanel>();
		}

		public CombatSkillItem GetSkillItem(CombatSkill skill)
		{
			if (skill != null)
				return m_SkillSlots[skill.Index];

			return null;
		}
		public void InitialiseSkills(List<Skill> skills, List<Skill> feint, Action callback)
		{
			if (skills == null)
				return;

			DisableAllHighlights();
			ToggleSkills(false);

			for(int i = 0; i < skills.Count; i++)
			{
				// Numbers repeated moves in list order: moves A, B, A give the two A skills 1 and
				// 2 and the B skill 1; running this for every i reassigns the same numbers.
				List<Skill> matches = skills.FindAll(s => s.Move.Id == skills[i].Move.Id);

				for (int j = 0; j < matches.Count; j++)
					matches[j].SetCombatIndex(j + 1);
			}

			// callback waits on one Increment per skill, each from that slot's Initialise.
			Task assignTasks = new Task(skills.Count, callback);

			// Update button visuals.
			for (int i = 0; i < m_SkillSlots.Count; i++)
			{
				m_SkillSlots[i].SetActive(true);

				if (i < skills.Count)
                {
                    m_SkillSlots[i].Initialise(skills[i], assignTasks.Increment);

                    // feint must have an entry at each index whose skill has the feint secondary;
                    // a slot whose name contains "Right" gets the full display, the others only
                    // the feint text.
                    if (skills[i].Secondary.Attribute == SecondaryType.Feint)
                        if (m_SkillSlots[i].name.Contains("Right"))
                            m_SkillSlots[i].UpdateDisplay(true, feint[i]);
                        else
                            m_SkillSlots[i].UpdateFeintText(feint[i]);
                }
				else
				{
					// Disable extra buttons if we have less than max moves.
					m_SkillSlots[i].EnableStunned();
				}	
			}
		}
		public void UpdateSkillInfo(CombatSkill skill)
		{
			m_SkillSlots[skill.Index].Initialise(skill.Skill);

			if (skill.Skill.HasActiveSecondary())
			{
				SecondaryType attribute = skill.Skill.Secondary.Attribute;

				// Only these secondaries get the long perk effect and a horizontal shake of the
				// card.
				if (attribute == SecondaryType.Critical
				||  attribute == SecondaryType.Transition
				||  attribute == SecondaryType.Feint
				||  attribute == SecondaryType.CleanHit
				||  attribute == SecondaryType.Overload
				||  attribute == SecondaryType.Reinforce)
				{
                    m_SkillSlots[skill.Index].PlayFx(CombatCardFx.PerkLong, null);
					m_SkillSlots[skill.Index].gameObject.Shake(10f, ObjectShake.Type.Horizontal);
				}
			}
		}

		public void DisableAllHighlights()
		{
			m_SkillSlots.ForEach(obj => obj.ToggleSelected(false, true));
		}
		public void UpdateHud(int health, TurnTracker tracker)
		{
			Profile.UpdateHealth(health);

            int stamina = tracker.RemainingStamina;
            Profile.UpdateStamina(stamina);
		}
		public void CheckSkillAvailability(TurnTracker tracker, bool disable)
		{
			for (int i = 0; i < m_SkillSlots.Count; i++)
			{
				m_SkillSlots[i].Toggle(true, true);

				// Every card is enabled first; when disable is set, unselected cards costing more
				// than the remaining stamina are turned off, e.g. 3 stamina left disables an
				// unselected 5-cost card.
				if (!m_SkillSlots[i].IsSelected && disable && tracker.RemainingStamina < m_SkillSlots[i].Skill.Stamina)
					m_SkillSlots[i].Toggle(false, true);
			}
		}
		public void MoveSkillsToStart()
		{
			for (int i = 0; i < m_SkillSlots.Count; i++)
				m_SkillSlots[i].ResetToStart();
		}
		public void MoveSkillsOffscreen(bool instant, bool onlyInactive)
		{
			for (int i = 0; i < m_SkillSlots.Count; i++)
			{
				if (onlyInactive)
				{
					// With onlyInactive, selected cards stay on screen.
					if (!m_SkillSlots[i].IsSelected)
						m_SkillSlots[i].Hide(instant);
				}
				else
					m_SkillSlots[i].Hide(instant);
			}
		}
		public void ResetMoves()
		{
			for (int i = 0; i < m_SkillSlots.Count; i++)
				m_SkillSlots[i].ResetCard();
		}
		public void HighlightSkill(int index, bool withFx = true)
		{
			m_SkillSlots[index].ToggleSelected(true, withFx);
		}
        public void ToggleSkills(bool state)
        {
            // Update button state.
            m_SkillSlots.ForEach(obj => obj.ToggleInteractable(state));
        }
	}
}
