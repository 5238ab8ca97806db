/*
 * Runs player-versus-computer combat on top of CombatManager. Initialise creates a computer AI for
 * the right side, places and links both sides, and starts a round unless the match is sparring.
 * Each turn, a wait timer simulates the AI's thinking time. When it fires, or shortly after the
 * player locks, UpdateAiLock locks the right side and checks locks. At turn completion, the
 * player's HUD selections go to the left turn, and the AI's moves are matched to HUD slots and
 * charged to the right turn's stamina. Both IBR locks are always set immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PvECombatManager : CombatManager
{
    /// <summary>
    /// Calls UpdateAiLock when it completes. It stays disabled until the skills are shown in
    /// StartTurn.
    /// </summary>
    private Timer m_WaitTimer;

    protected override void Awake()
    {
        base.Awake();

        m_WaitTimer = new Timer(UpdateAiLock);
        m_WaitTimer.Toggle(false);
        m_WaitTimer.Reset();
    }

    public override void Initialise(CombatFighterManager controller)
    {
        base.Initialise(controller);

        m_RightAi = Singleton<Data>.Instance.Combat.CreateComputerAi(m_Match.Difficulty, m_Match.Opponent, Singleton<CombatInfo>.Instance.Info.Style);
        m_LeftAi.SetPosition(Singleton<CombatInfo>.Instance.Info.PlayerPos);
        m_RightAi.SetPosition(Singleton<CombatInfo>.Instance.Info.OpponentPos);
        m_LeftAi.SetOpponent(m_RightAi);
        m_RightAi.SetOpponent(m_LeftAi);
        m_LeftAi.SetDraw(Singleton<CombatInfo>.Instance.Info.PlayerDrawType);
        m_RightAi.SetDraw(Singleton<CombatInfo>.Instance.Info.OpponentDrawType);

        if (m_Match.Type != MatchType.Sparring)
        {
            StartRound();
        }
    }

    protected override void Update()
    {
        base.Update();
        m_WaitTimer.Update(Time.deltaTime);
    }

    protected override void GetNewSkills(Action callback)
    {
        GetSkills(callback);
    }

    public override void OnLockPressed()
    {
        base.OnLockPressed();

        // If the player locks while the AI is still waiting and more than 2 seconds of turn time
        // remain, the AI locks 0.5 seconds later. Otherwise it locks at once. For example, with 5
        // s left it locks after 0.5 s; with 1.5 s left it locks immediately.
        if (!m_RightLock && m_WaitTimer.IsEnabled)
        {
            if(m_TurnTimer.GetTimeLeft() > 2f)
            {
                m_WaitTimer.Toggle(false);
                m_WaitTimer.Reset();
                this.WaitFor(0.5f, UpdateAiLock);
            }
            else
            {
                UpdateAiLock();
            }
        }
    }

    private void UpdateAiLock()
    {
        PrefabSingleton<SFXManager>.Instance.Lock();
        m_Director.Commentary(CommType.Lock, false);

        // Stops and resets the wait timer so it cannot lock the right side a second time this
        // turn.
        m_WaitTimer.Toggle(false);
        m_WaitTimer.Reset();

        m_RightLock = true;
        CheckLocks();
    }

    protected override void StartTurn()
    {
        base.StartTurn();

        m_WaitTimer.Reset();

        // The default think time comes from Utilities.GetRandom(3, 7). A ThoughtfulAi instead uses
        // TimerPercent times 20, so 0.25 gives 5.
        float ai = (float)Utilities.GetRandom(3, 7);
        ThoughtfulAi test = ComputerAI as ThoughtfulAi;
        if(test != null)
        {
            float percent = test.TimerPercent;
            ai = percent * 20f;
        }
        m_WaitTimer.Initialise(ai);

        // Once new skills arrive, the HUD is shown after 0.1 s, and the turn timer and the AI wait
        // timer start together.
        Action showSkills = delegate
        {
            this.WaitFor(0.1f, delegate
            {
                m_Hud.ShowSkills();
                m_Hud.ToggleSkills(true);
                UpdateSkills();
                m_TurnTimer.Reset();
                m_TurnTimer.Toggle(true);
                m_Hud.ToggleTimer(true);
                m_Hud.ToggleLock(true);
                m_WaitTimer.Toggle(true);
            });
        };

        GetNewSkills(showSkills);
    }

    protected override void OnTurnComplete()
    {
        // The player's HUD choices are stored first. SetOpponentSkills then highlights the AI's
        // moves, so the right turn reads the HUD after those highlights.
        List<CombatSkillItem> left = m_Hud.GetPlayerSkills();
        m_LeftTurn.SetSkills(left);
        SetOpponentSkills();
        m_RightTurn.SetSkills(m_Hud.GetOpponentSkills());

        base.OnTurnComplete();
    }

    private void SetOpponentSkills()
    {
        List<Skill> leftSkills = new List<Skill>();
        for (int i = 0; i < m_LeftTurn.ChosenSkills.Count; i++)
        {
            leftSkills.Add(m_LeftTurn.ChosenSkills[i].Skill);
        }
        // The left AI is given the player's chosen skills before the computer AI picks its moves.
        m_LeftAi.SetChosen(leftSkills);

        ComputerAi ai = (ComputerAi)m_RightAi;
        var moveSkills = ai.ChooseMoves();
        for (int i = 0; i < moveSkills.Count; i++)
        {
            // Stops once the right turn has no stamina left or the move index reaches the AI's
            // skill count.
            if (m_RightTurn.RemainingStamina == 0 || i >= m_RightAi.Skills.Count)
            {
                break;
            }

            List<CombatSkillItem> hudSkills = m_Hud.GetOpponentSkills();
            for (int j = 0; j < hudSkills.Count; j++)
            {
                // Takes the first unselected HUD slot holding the same skill, so a repeated skill
                // can use another slot.
                if (moveSkills[i] == hudSkills[j].Skill && !hudSkills[j].IsSelected)
                {
                    m_Hud.HighlightOpponentSkill(j, true);
                    m_RightTurn.AddItem(moveSkills[i].Stamina);
                    break;
                }
            }
        }
    }

    protected override void OnIBROver()
    {
        base.OnIBROver();
    }

    /// <summary>
    /// Both IBR locks are set straight away, without waiting on either side.
    /// </summary>
    protected override void IBRHack()
    {
        m_LeftIBRLock = true;
        m_RightIBRLock = true;
        CheckIbrLocks();
    }

    protected override void CheckIbrLocks()
    {
        m_RightIBRLock = true;
        m_LeftIBRLock = true;
        base.CheckIbrLocks();
    }
}
