/*
 * Runs the first tutorial fight, which starts with stats, health, stamina, card targets, card
 * staminas and player card values hidden, and reveals them over the turns. Tutorial events open at
 * the start of turns 1 to 5, and on the first selection in turns 1, 2 and 4. Turn 4 introduces
 * stamina: the player's stamina is set to 8, the stamina displays appear on the first selection,
 * and panel updates begin. Locking with nothing selected opens the lock-in dialog instead of
 * locking, and weaknesses are healed before each impact.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialCombatOneManager : TutorialCombatManager
{
	/// <summary>
	/// Once set during turn 4, this flag is never cleared, so the player panel refreshes on every
	/// later selection.
	/// </summary>
	private bool m_CanUpdateStamina;

	protected override void TutorialInitialise()
	{
		base.TutorialInitialise();
        
		m_Hud.GetOpponentSkills().ForEach(s => s.Selected += SpawnOpponentCardDialog);

		m_Hud.PlayerProfile.ToggleStats(false);
		m_Hud.PlayerProfile.ToggleHealth(false);
		m_Hud.PlayerProfile.ToggleStamina(false);
		m_Hud.OpponentProfile.ToggleStats(false);
		m_Hud.OpponentProfile.ToggleHealth(false);
		m_Hud.OpponentProfile.ToggleStamina(false);
        
		m_Hud.PlayerProfile.CanUpdateHealth = false;
		m_Hud.PlayerProfile.CanUpdateStamina = false;
		m_Hud.OpponentProfile.CanUpdateHealth = false;
		m_Hud.OpponentProfile.CanUpdateStamina = false;

		List<CombatSkillItem> skills = m_Hud.GetAllSkillItems();
		// Values are hidden only on the cards returned by GetPlayerSkills.
		List<CombatSkillItem> oppSkills = m_Hud.GetPlayerSkills();

		skills.ForEach(s => s.ToggleTarget(false));
		skills.ForEach(s => s.ToggleStamina(false));
		oppSkills.ForEach(s => s.ToggleValue(false));

		m_DialogTurns.AddRange(new List<int> { 1, 2, 3, 4, 5 });
		m_DialogTurnsSelect.AddRange(new List<int> { 1, 2, 4 });
	}

	protected override void StartTurn()
	{
		base.StartTurn();
        
		// Turn 2 hides the player card values again after the base turn setup.
		if (m_Match.TurnCount == 2)
		{
			List<CombatSkillItem> skills = m_Hud.GetPlayerSkills();
			skills.ForEach(s => s.ToggleValue(false));
		}

		if (m_Match.TurnCount == 3)
		{
			m_Hud.PlayerProfile.ToggleStats(true);
			m_Hud.PlayerProfile.ToggleHealth(true);
			m_Hud.OpponentProfile.ToggleHealth(true);
			m_Hud.OpponentProfile.ToggleStats(true);
		}
	}

	protected override void TutorialStartTurn()
	{
		if (m_Match.TurnCount == 1)
		{
			// On turn 1, all cards are hidden, and then the first three player cards are moved
			// back into place one second apart.
			StartCoroutine(ShowSkills());
		}

		// From turn 5, card states are refreshed at each turn start. Turn 4 refreshes them on
		// selection instead.
		if (m_Match.TurnCount > 4)
		{
			UpdateSkills();
		}

		base.TutorialStartTurn();
	}

	protected override void UpdateStamina()
	{
		base.UpdateStamina();

		// This runs inside base.StartTurn before the trackers are built, so the player's tracker
		// on turn 4 starts from 8.
		if (m_Match.TurnCount == 4)
		{
			// Cheat player stamina higher to prevent lockout
			m_Match.Player.Stamina = 8;
		}
	}

	protected override void SendTurnAnalytics()
	{
		// On turn 3 this sends "fight1LockIn:3". On turn 5 it appends a colon and the id of each
		// selected player card.
		string turnCount = "fight1LockIn:" + m_Match.TurnCount;

		if (m_Match.TurnCount == 5)
		{
			// Last turn, give us the line up!
			turnCount += ":";

			// Get skills
			List<CombatSkillItem> skills = m_Hud.GetPlayerSkills();

			skills.ForEach(s =>
			{
				if (s.IsSelected)
				{
					turnCount += Extensions.GetSkillId(s.Skill.Id);
				}
			});
		}

		MMAFAnalytics.Instance.Tutorial(turnCount);
	}

	public override void OnLockPressed()
	{
		// With nothing selected, the lock button is turned back on, and TutorialLockPressed then
		// opens the lock-in dialog and refuses the lock.
		if (m_SkillsSelected == 0)
		{
			m_Hud.ToggleLock(true);
		}

		if (m_Match.TurnCount == 4)
		{
			m_CanUpdateStamina = true;
		}

		base.OnLockPressed();
	}

	protected override bool TutorialLockPressed()
	{
		if (m_SkillsSelected == 0)
		{
			SpawnLockInDialog();
			return false;
		}

		return base.TutorialLockPressed();
	}

	protected override void MoveImpact(CruncherResult result)
	{
		// Weaknesses on both sides are cleared before the base applies the impact.
		result.PlayerEffects.HealAllWeaknesses();
		result.OpponentEffects.HealAllWeaknesses();

		base.MoveImpact(result);
	}

	protected override void TutorialSkillSelected()
	{
		bool isSpecial = Data.Instance.Tutorial.IsEventSpecial();

		// Cannot trigger dialog while in special state, postpone until after
		if (!m_SelectedSkillTurn || isSpecial)
		{
			// The first selection in turn 4 reveals and enables both stamina displays before the
			// base selection logic runs.
			if (!m_SelectedSkillTurn && m_Match.TurnCount == 4)
			{
				m_Hud.PlayerProfile.ToggleStamina(true);
				m_Hud.OpponentProfile.ToggleStamina(true);

				m_Hud.PlayerProfile.CanUpdateStamina = true;
				m_Hud.OpponentProfile.CanUpdateStamina = true;

				m_Hud.PlayerProfile.UpdateStamina(0, true);
				m_Hud.OpponentProfile.UpdateStamina(0, true);
			}
		}

		base.TutorialSkillSelected();
	}

	protected override void OnSkillSelected(CombatSkillItem skill)
	{
		base.OnSkillSelected(skill);

		// The base call has already toggled the card, so IsSelected holds the new state here. In
		// turn 4 a deselection always enables panel updates, while a selection does so only after
		// the turn's first selection has been marked.
		if (!m_LeftLock)
		{
			// Update skill states
			if (skill.IsSelected)
			{
				if (m_Match.TurnCount == 4 && m_SelectedSkillTurn)
				{
					m_CanUpdateStamina = true;
				}
			}
			else
			{
				if (m_Match.TurnCount == 4)
				{
					m_CanUpdateStamina = true;
				}
			}

			if (m_Match.TurnCount >= 4)
			{
				// From turn 4 onward, every selection change refreshes the card states.
				UpdateSkills();
			}

			if (m_CanUpdateStamina)
			{
				m_Hud.UpdatePlayerPanel(m_Match.Player.Health, m_LeftTurn);
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	//-------------------------------ANIMATION UTILITY
	//---------------------------------------------------------------------------------------------

	private IEnumerator ShowSkills()
	{
		// This needs at least three player cards.
		m_Hud.GetAllSkillItems().ForEach(s => s.Hide(true));
		List<CombatSkillItem> skills = m_Hud.GetPlayerSkills();

		// Set positions, in staggered fashion
		skills[0].ResetPosition(false);
		yield return new WaitForSeconds(1);
		skills[1].ResetPosition(false);
		yield return new WaitForSeconds(1);
		skills[2].ResetPosition(false);
	}
}
