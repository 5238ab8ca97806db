/*
 * Fourth tutorial combat: adds turn 1 to the dialog turns, unlocks the lock button each turn,
 * restarts the turn timer, and refreshes skills and the player panel after each pick until the
 * left side locks.
 */
using UnityEngine;

public class TutorialCombatFourManager : TutorialCombatManager
{
	protected override void TutorialInitialise()
	{
		base.TutorialInitialise();
		m_DialogTurns.Add(1);
	}

	protected override void StartTurn()
	{
		base.StartTurn();

		m_Hud.ToggleLock(true);
	}

	protected override void TutorialStartTurn()
	{
		m_TurnTimer.Reset();
		m_TurnTimer.Toggle(true);
		UpdateSkills();
		
		base.TutorialStartTurn();
	}

	protected override void OnSkillSelected(CombatSkillItem skill)
	{
		base.OnSkillSelected(skill);

		if (!m_LeftLock)
		{
			UpdateSkills();
			m_Hud.UpdatePlayerPanel(m_Match.Player.Health, m_LeftTurn);
		}
	}
}
