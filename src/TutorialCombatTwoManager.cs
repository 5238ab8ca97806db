/*
 * Runs the second tutorial fight. Tutorial events open at the start of turns 1 and 3 and when an
 * opponent card is tapped; since no selection turns are listed, choosing cards never opens one.
 * Turn 1 hides the perk icons on the player cards. Card states refresh at each turn start and
 * after each selection, along with the player panel. Locking with nothing selected opens the
 * lock-in dialog instead of locking, and weaknesses are healed before each impact.
 */
using System.Collections.Generic;

public class TutorialCombatTwoManager : TutorialCombatManager
{
	protected override void TutorialInitialise()
	{
		base.TutorialInitialise();
        
		m_Hud.GetOpponentSkills().ForEach(s => s.Selected += SpawnOpponentCardDialog);
        
		m_DialogTurns.AddRange(new List<int> { 1, 3 });
	}

	protected override void StartTurn()
	{
		base.StartTurn();

		if (m_Match.TurnCount == 1)
		{
			// Remove perk icons for first turn
			m_Hud.GetPlayerSkills().ForEach(s => m_Hud.ToggleSkillPerk(false, s));
		}    
	}

	protected override void SendTurnAnalytics()
	{
		// On turn 5 this sends "fight2LockIn:5:" followed by the id of each selected player card.
		string turnCount = "fight2LockIn:" + m_Match.TurnCount;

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
		// refuses the lock.
		if (m_SkillsSelected == 0)
		{
			m_Hud.ToggleLock(true);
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

	protected override void TutorialStartTurn()
	{
		UpdateSkills();

		base.TutorialStartTurn();
	}
    
	protected override void MoveImpact(CruncherResult result)
	{
		result.PlayerEffects.HealAllWeaknesses();
		result.OpponentEffects.HealAllWeaknesses();

		base.MoveImpact(result);
	}

	protected override void OnSkillSelected(CombatSkillItem skill)
	{
		base.OnSkillSelected(skill);

		if (!m_LeftLock)
		{
			// Update skill states
			UpdateSkills();
			m_Hud.UpdatePlayerPanel(m_Match.Player.Health, m_LeftTurn);
		}
	}
}
