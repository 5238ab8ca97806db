/*
 * Runs a match with both sides controlled by HardestAi instances. Each turn a wait timer fires
 * after a random delay and locks both sides, so the turn ends through CheckLocks without input. On
 * turn completion each AI chooses moves, which are highlighted on the HUD and charged to its
 * tracker before the base results flow. Between rounds both IBR locks are forced, so the IBR chain
 * starts the next round by itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvECombatManager : CombatManager {
	private Timer m_WaitTimer;

	protected override void Awake() {
		base.Awake();
		// Built without a duration; StartTurn gives it one each turn, and it stays off until then.
		m_WaitTimer = new Timer(UpdateAiLock); 
		m_WaitTimer.Toggle(false);
		m_WaitTimer.Reset();
	}

	public override void Initialise(CombatFighterManager controller) {
		base.Initialise(controller);
		// Replaces the base class's left AI; both AIs must exist before StartRound, which is why
		// it is called last.
		m_LeftAi = new HardestAi();
		m_LeftAi.Initialise(m_Match.Player);

		m_RightAi = new HardestAi();
		m_RightAi.Initialise(m_Match.Opponent);

		m_LeftAi.SetOpponent(m_RightAi);
		m_RightAi.SetOpponent(m_LeftAi);
		StartRound();
	} 

	protected override void GetNewSkills(System.Action callback) {
        GetSkills(callback);
		base.GetNewSkills(callback);
	}
		
	protected override void Update() {
		base.Update();
		m_WaitTimer.Update(Time.deltaTime);
	}

	private void UpdateAiLock() {
		m_WaitTimer.Toggle(false);
		m_WaitTimer.Reset();
		m_RightLock = true;
		m_LeftLock = true;
		CheckLocks();
	}

	protected override void StartTurn() {
		base.StartTurn();
		m_WaitTimer.Reset();
		// The lock delay for this turn comes from Utilities.GetRandom(3, 7).
		float waitTime = Utilities.GetRandom(3, 7);
		m_WaitTimer.Initialise(waitTime);
		m_WaitTimer.Toggle(true);
	}

	protected override void OnTurnComplete() {
		SetOpponentSkills();
		// Trackers take the HUD items after SetOpponentSkills has highlighted them, so that call
		// must come first.
		m_RightTurn.SetSkills(m_Hud.GetOpponentSkills());
		m_LeftTurn.SetSkills(m_Hud.GetPlayerSkills());
		//Update trackers
		base.OnTurnComplete();
	}

	protected override void OnIBROver() {
		base.OnIBROver();
	}

	private void SetOpponentSkills() {
		ComputerAi aiR = (ComputerAi)m_RightAi;
		List<Skill> skillsR = aiR.ChooseMoves();

		for(int i = 0; i < skillsR.Count; i++) {
			// Stops once the tracker runs out of stamina or the index reaches the AI's skill
			// count; each chosen skill is matched to the first unselected HUD item holding it.
			if(m_RightTurn.RemainingStamina == 0 || i >= m_RightAi.Skills.Count) {
				break;
			}
			List<CombatSkillItem> hudHandR = m_Hud.GetOpponentSkills();
			for(int j = 0; j < hudHandR.Count; j++) {
				if(skillsR[i] == hudHandR[j].Skill && !hudHandR[j].IsSelected) {
					m_Hud.HighlightOpponentSkill(j, true);
					m_RightTurn.AddItem(skillsR[i].Stamina);
					break;
				}
			}
		}
		ComputerAi aiL = (ComputerAi)m_LeftAi;
		List<Skill> skillsL = aiL.ChooseMoves();

		for(int i = 0; i < skillsL.Count; i++) {
			if(m_LeftTurn.RemainingStamina == 0 || i >= m_LeftAi.Skills.Count) {
				break;
			}
			List<CombatSkillItem> hudHandL = m_Hud.GetPlayerSkills();
			for(int j = 0; j < hudHandL.Count; j++) {
				if(skillsL[i] == hudHandL[j].Skill && !hudHandL[j].IsSelected) {
					m_Hud.HighlightPlayerSkill(j);
					m_LeftTurn.AddItem(skillsL[i].Stamina);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The base round end runs as its own coroutine; the IBR sequence is then started directly.
	/// </summary>
	protected override IEnumerator EndRound() {
		StartCoroutine(base.EndRound());

		if(!m_Match.MatchOver) {
			OnIBROver();
			yield return null;
		}
	}

	protected override void CheckIbrLocks() {
		// Both flags are forced so that the base check always proceeds to OnIBROver.
		m_RightIBRLock = true;
		m_LeftIBRLock = true;

		base.CheckIbrLocks();
	}
}
