/*
 * Runs the third tutorial fight: each turn restarts the turn timer and refreshes the card states,
 * every selection refreshes the cards and the player panel, and each lock-in is logged with its
 * turn number.
 */
using UnityEngine;

public class TutorialCombatThreeManager : TutorialCombatManager
{
	protected override void TutorialStartTurn()
	{
		m_TurnTimer.Reset();
		m_TurnTimer.Toggle(true);

		UpdateSkills();

		base.TutorialStartTurn();
	}

	protected override void SendTurnAnalytics()
	{
		string turnCount = "fight3LockIn:" + m_Match.TurnCount;
        
		MMAFAnalytics.Instance.Tutorial(turnCount);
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
