/*
 * Sparring variant of the PvE manager. Both AIs draw from the training discipline. For Attack and
 * Defence sessions the turn order is fixed: the coin flip is replaced by a set attacker, and turns
 * never swap.
 */
using UnityEngine;

public class SparringCombatManager : PvECombatManager
{
	private SparringSession m_Session;

	/// <summary>
	/// The session is fetched before StartRound, because FlipCoin reads its type.
	/// </summary>
	public override void Initialise( CombatFighterManager controller)
	{
		base.Initialise(controller);

		m_Session = Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>();

		m_LeftAi.SetDrawDiscipline(Singleton<TrainingInfo>.Instance.Discipline.Type);
		m_RightAi.SetDrawDiscipline(Singleton<TrainingInfo>.Instance.Discipline.Type);

		StartRound();
	}

	/// <summary>
	/// Clears used skills and effects, then puts both fighters back at their AI positions before
	/// the next round begins.
	/// </summary>
	protected override void StartRound()
	{
		m_LeftAi.ClearUsedSkills();
		m_RightAi.ClearUsedSkills();
		m_Director.ToggleDisableableObjects(false);
		m_Hud.ToggleSkills(false);
		m_Match.ClearFighterEffects();
		m_Controller.Opponent.ResetFighter(m_RightAi.Position);
		m_Controller.Player.ResetFighter(m_LeftAi.Position);
		m_Controller.ResetPosition();

		m_Match.NextRound();
		m_Director.RoundStartAmbiance();
		FlipCoin(StartTurn);
	}

	/// <summary>
	/// In an Attack session the left side always attacks first, and in a Defence session the right
	/// side does. A null callback becomes a no-op, so ShowCoinStatus always gets a delegate.
	/// </summary>
	protected override void FlipCoin(System.Action callback)
	{
		if (m_Session.Type != SparringType.Attack && m_Session.Type != SparringType.Defence)
		{
			base.FlipCoin(callback);
		}
		else
		{
			if (m_Session.Type == SparringType.Attack)
			{
				LeftAttack();
			}
			else if (m_Session.Type == SparringType.Defence)
			{
				RightAttack();
			}

			if (callback == null)
			{
				callback = () => {};
			}

			m_Hud.ShowCoinStatus(m_LeftAi.State, callback);
		}
	}

	/// <summary>
	/// In Attack and Defence sessions nothing happens here, so the attacker never changes.
	/// </summary>
	protected override void FlipTurns()
	{
		if (m_Session.Type != SparringType.Attack && m_Session.Type != SparringType.Defence)
		{
			base.FlipTurns();
		}
	}
}
