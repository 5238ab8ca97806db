/*
 * Runs player-versus-player combat, with each side's hand and choices exchanged through the Kimura
 * singleton. Each turn, GetNewSkills posts the local hand, and the poll timer then repeatedly asks
 * the server first for the opponent's hand (Init) and then for the opponent's chosen skills
 * (Chosen). Every poll tick goes through CheckForTimeout, which ends the match as a no contest
 * after too many ticks of the same poll type. A failed post or coin flip retries by calling itself
 * again. OnTurnComplete posts the local choices if they are not yet locked and keeps polling for
 * the opponent. Once both sides are locked, it runs the base turn completion once per turn.
 * EndMatch sets m_HasQuit, which stops further polling.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

public class PvPCombatManager : CombatManager
{
    #region Private Enums
    private enum PollType
    {
        None,
        Init,
        Chosen,
        IBR,
    }

    /// <summary>
    /// Set while a post is in flight and reset to None on success. In this class it is read only by
    /// log messages.
    /// </summary>
    private enum PostType
    {
        None,
        Init,
        Chosen,
        IBR,
    }
    #endregion

    #region Private Const
    /// <summary>
    /// CheckForTimeout ends the match once the counter exceeds this value, which is on the 121st
    /// poll tick in a row of the same type.
    /// </summary>
    private const int TimeoutMax = 120;
    #endregion

    #region Private Variables
    /// <summary>
    /// While false, Log writes nothing.
    /// </summary>
    private bool m_AllowLogs = false;

    /// <summary>
    /// The opponent's choices from the last successful Chosen poll. It is null until that poll
    /// succeeds and is cleared each time new skills are fetched.
    /// </summary>
    private List<Skill> m_OpponentChosen;
    private Timer m_PollTimer;

    /// <summary>
    /// The bottom lists are the local player's hand as posted to the server. The top lists are the
    /// opponent's hand as received.
    /// </summary>
    private List<Skill> m_BottomSkills;
    private List<Skill> m_BottomFeints;

    private List<Skill> m_TopSkills;
    private List<Skill> m_TopFeints;

    //Locks
    private bool m_TurnLocked;
    private int m_TimeoutCounter;
    /// <summary>
    /// Set by EndMatch. After that, ChangePollType no longer re-arms the timer and
    /// OnChosenPollTimer returns at once.
    /// </summary>
    private bool m_HasQuit;

    //Polling
    private PollType m_PollType;
    private PostType m_PostType;
    #endregion

    #region Initialisers
    protected override void Awake()
    {
        base.Awake();

        m_TimeoutCounter = 0;
        m_HasQuit = false;
    }
    #endregion

    #region Update
    protected override void Update()
    {
        if (this != null)
        {
            base.Update();

            m_PollTimer.Update(Time.deltaTime);
        }
    }
    #endregion

    #region Poll
    /// <summary>
    /// Removes every Complete handler first, so only the handler for the new type is attached. The
    /// timeout counter resets only when the type actually changes, so repeated retries of the same
    /// type keep adding to it.
    /// </summary>
    private void ChangePollType(PollType type)
    {
        if (this != null)
        {
            Log(0, "Changing Poll type to - " + type);

            m_PollTimer.ClearEvents();

            if (!m_HasQuit)
            {
                if (type != m_PollType)
                {
                    //Reset timeout value
                    m_TimeoutCounter = 0;
                }

                m_PollType = type;
                Log(0, "Adding " + m_PollType + " event");
                switch (m_PollType)
                {
                    case PollType.Init:
                        m_PollTimer.Complete += OnInitPollTimerComplete;
                        break;
                    case PollType.Chosen:
                        m_PollTimer.Complete += OnChosenPollTimer;
                        break;
                    case PollType.IBR:
                        m_PollTimer.Complete += OnIBRTimer;
                        break;
                }

                m_PollTimer.Reset();
                m_PollTimer.Toggle(true);
                Log(0, "Enabling timer");
            }
        }
    }
    #endregion

    #region Management
    public override void Initialise(CombatFighterManager controller)
    {
        base.Initialise(controller);

        m_TurnLocked = false;
        // Constructed with 1f and left stopped until ChangePollType turns it on.
        m_PollTimer = new Timer(1f);
        TogglePollTimer(false);

        // The opponent is a plain CombatAi whose skills come from the network later, not from a
        // computer decision.
        m_RightAi = new CombatAi();
        m_RightAi.Initialise(m_Match.Opponent);
        m_LeftAi.SetOpponent(m_RightAi);
        m_RightAi.SetOpponent(m_LeftAi);

        StartRound();
    }

    protected override void StartTurn()
    {
        base.StartTurn();
        m_BottomSkills = null;
        m_BottomFeints = null;

        // No callback is passed. The skills are shown later, when the Init poll returns the
        // opponent's hand.
        GetNewSkills(null);
    }

    protected override void FlipCoin(System.Action callback = null)
    {
        // The server decides the attack order for the current round number. If the request fails,
        // the flip is retried with the same callback.
        MonoSingleton<Kimura>.Instance.AttackOrder(m_Match.Rounds.Count, delegate (bool left)
        {

            OnCoinFlipped(left, callback);
        }, delegate
        {
            FlipCoin(callback);
        });
    }

    private void OnCoinFlipped(bool leftFirst, System.Action callback)
    {

        if (leftFirst)
        {
            LeftAttack();
        }
        else
        {
            RightAttack();
        }

        // The callback (StartTurn, when called from StartRound) runs through the HUD's coin status
        // display.
        m_Hud.ShowCoinStatus(m_LeftAi.State, callback);
    }

    protected override void StartRound()
    {

        m_Director.ToggleDisableableObjects(false);

        m_Hud.ToggleSkills(false);

        // Both fighters are reset to their sides' positions and effects are cleared before the
        // round counter advances, and the coin flip then starts the first turn.
        m_Controller.Opponent.ResetFighter(m_RightAi.Position);
        m_Controller.Player.ResetFighter(m_LeftAi.Position);
        m_Match.ClearFighterEffects();
        m_Match.NextRound();

        m_Director.RoundStartAmbiance();

        FlipCoin(StartTurn);
    }
    #endregion

    #region Skills

    protected override void GetNewSkills(Action callback)
    {
        Log(1, "Getting new Skills");
        m_TurnLocked = false;

        m_OpponentChosen = null;

        // GetHand returns the skills in A and the feints in B, built for the left side against the
        // opponent's active effects.
        Tuple<List<Skill>, List<Skill>> hand = GetHand(m_LeftAi, m_Match.Opponent.ActiveEffects);
        m_BottomSkills = hand.A;
        m_BottomFeints = hand.B;

        PostInitialise(callback);
    }

    private void PostInitialise(Action callback)
    {
        m_PostType = PostType.Init;
        JsonObject json = PvPSerialiser.SerialiseInitLists(m_BottomSkills, m_BottomFeints);

        // On success, polling for the opponent's hand starts and the callback runs. On failure,
        // the same lists are posted again.
        MonoSingleton<Kimura>.Instance.InitialiseSkills(m_Match.Rounds.Count, m_Match.TurnCount, json, delegate
        {
            ChangePollType(PollType.Init);
            m_PostType = PostType.None;

            callback.AttemptInvoke();
        }, () => PostInitialise(callback));
    }
    #endregion

    #region IBR

    protected override void IBRHack()
    {
        m_LeftIBRLock = true;
        m_RightIBRLock = true;
        CheckIbrLocks();
    }

    private void OnInitPollTimerComplete()
    {
        // Stops the timer for the length of the request. Whether it restarts depends on the
        // result: Chosen polling on success, Init polling on failure.
        TogglePollTimer(false);

        if (!CheckForTimeout())
        {
            MonoSingleton<Kimura>.Instance.PollInitialise(m_Match.Rounds.Count, m_Match.TurnCount, delegate (JsonObject data)
            {
                Log(1, "Skills not  null");
                // Setting None here means the next ChangePollType(Chosen) is a change of type, so
                // the timeout counter starts again from zero.
                m_PollType = PollType.None;
                m_TopSkills = PvPSerialiser.DeserialiseInitSkills(data, "skills");
                m_TopFeints = PvPSerialiser.DeserialiseInitSkills(data, "feints");

                Log(1, "m_TopSkills = " + m_TopSkills.Count);
                Log(1, "m_TopFeints = " + m_TopFeints.Count);

                // The opponent's hand is sorted unless the right side draws in Ordered mode.
                if (m_RightAi.GetDraw() != DrawType.Ordered)
                {
                    m_TopSkills = Sort(m_TopSkills);
                    m_TopFeints = Sort(m_TopFeints);
                }

                m_RightAi.SetSkills(m_TopSkills);

                // Weaknesses are applied from the local player's effects to both of the opponent's
                // lists.
                m_RightAi.ApplyWeakness(m_TopSkills, m_Match.Player.ActiveEffects);
                m_RightAi.ApplyWeakness(m_TopFeints, m_Match.Player.ActiveEffects);
                // Chosen polling starts before the HUD is built, so it runs while the player is
                // still choosing.
                ChangePollType(PollType.Chosen);

                Log(1, "Initialising skills");
                // The turn timer starts only in the HUD's completion callback, once both hands are
                // shown.
                m_Hud.InitialiseSkills(m_BottomSkills, m_TopSkills, m_BottomFeints, m_TopFeints, delegate
                {
                    m_Hud.ShowSkills();
                    m_Hud.ToggleSkills(true);
                    UpdateSkills();
                    m_TurnTimer.Reset();
                    m_TurnTimer.Toggle(true);
                    m_Hud.ToggleTimer(true);
                    m_Hud.ToggleLock(true);
                    Log(1, "complete callback");
                });

            }, () => ChangePollType(PollType.Init));
        }
    }

    private void OnChosenPollTimer()
    {
        // Stops the timer while the request runs. The poll is skipped entirely once the match has
        // ended.
        TogglePollTimer(false);
        if (m_HasQuit)
        {
            return;
        }

        if (!CheckForTimeout())
        {
            //Poll for chosen
            Log(1, "Polling chosen : " + m_Match.Rounds.Count + ", " + m_Match.TurnCount);
            MonoSingleton<Kimura>.Instance.PollChosen(m_Match.Rounds.Count, m_Match.TurnCount, delegate (JsonObject data)
            {
                // A reply that arrives after polling has left the Chosen state is ignored.
                if (m_PollType == PollType.Chosen)
                {
                    Log(1, "Checking Chosen Poll");
                    m_OpponentChosen = null;
                    Log(1, "Chosen Poll Success");
                    JsonObject json = data;

                    if (json != null)
                    {
                        Log(1, "Chosen Poll was not null : " + json.ToString());
                        m_PollType = PollType.None;
                        m_OpponentChosen = PvPSerialiser.DeserialiseChosenSkills(json, m_Hud, false);
                        Log(1, "Opponent has " + m_OpponentChosen.Count + " skills");

                        // The opponent's moves are highlighted before the right turn reads the
                        // HUD. The right lock is then set and CheckLocks is called.
                        SetOpponentSkills();
                        m_RightTurn.SetSkills(m_Hud.GetOpponentSkills());
                        Log(1, "Setting opponent skills");
                        m_RightLock = true;
                        (PrefabSingleton<SFXManager>.Instance).Lock();
                        Log(1, "Right lock is now : " + m_RightLock);
                        CheckLocks();
                    }
                    else
                    {
                        // Null data means the opponent has not chosen yet, so polling of the same
                        // type continues and keeps adding to the timeout counter.
                        ChangePollType(PollType.Chosen);
                    }
                }
            }, () => ChangePollType(PollType.Chosen));
        }
    }

    private void OnIBRTimer()
    {
        TogglePollTimer(false);
        if (!CheckForTimeout())
        {
        }
    }
    #endregion

    #region Start/End
    /// <summary>
    /// Every toggle also resets the timer, so a restart always begins a full interval.
    /// </summary>
    private void TogglePollTimer(bool state)
    {
        m_PollTimer.Toggle(state);
        m_PollTimer.Reset();
    }

    private bool CheckForTimeout()
    {
        //Check for timeout
        m_TimeoutCounter++;
        if (m_TimeoutCounter > TimeoutMax)
        {
            m_TurnTimer.Toggle(false);
            MonoSingleton<Kimura>.Instance.QuitMatch();
            m_Match.SetResult(m_Match.Player, WinType.NoContest);
            EndMatch();
            return true;
        }

        return false;
    }
    #endregion

    #region Locks

    protected override void CheckIbrLocks()
    {
        // Both IBR locks are forced on before the base check runs.
        m_RightIBRLock = true;
        m_LeftIBRLock = true;
        base.CheckIbrLocks();
    }

    private void OnIBRPoll(ServerResponse response)
    {
        // Acts only while waiting on an IBR poll with the timer stopped. When data is present, it
        // merges the IBR result into the opponent's effects and calls the base check directly.
        // Null data and both failure callbacks go back to IBR polling.
        if (m_PollType == PollType.IBR && !m_PollTimer.IsEnabled)
        {
            response.HandleResponse(delegate
            {
                if (response.Data != null)
                {
                    m_PollType = PollType.None;
                    m_RightIBRLock = true;

                    m_Match.Opponent.ActiveEffects = PvPSerialiser.DeserialiseIBR(m_Match.Opponent.ActiveEffects, response.Data);
                    base.CheckIbrLocks();
                }
                else
                {
                    ChangePollType(PollType.IBR);
                }
            }, delegate
            {
                ChangePollType(PollType.IBR);
            }, delegate
            {
                ChangePollType(PollType.IBR);
            });
        }
    }

    protected override void OnTurnComplete()
    {
        m_TurnTimer.Toggle(false);

        Log(1, "On turn complete : " + m_Match.Rounds.Count + ", " + m_Match.TurnCount + " ~~~~~ " + m_PostType + " ~~~~~ ");

        Log(2, "Left = " + m_LeftLock + " | Right = " + m_RightLock + " | Turn locked = " + m_TurnLocked + " from turn compelte");
        // Three separate checks follow. If both sides are locked, the base completion runs once.
        // If the left side is not locked, its current selection is posted. If the right side is
        // not locked, Chosen polling is kept running.
        if (m_LeftLock && m_RightLock && !m_TurnLocked)
        {
            m_TurnLocked = true;
            Log(1, "Turn locked");
            base.OnTurnComplete();
        }

        if (!m_LeftLock)
        {
            Log(1, "Turn complete called when left is false");
            m_TurnTimer.Toggle(false);
            SetOwnSkills();
        }

        Log(1, "Right lock = " + m_RightLock);
        if (!m_RightLock)
        {
            Log(1, "poll type lock = " + m_PollType);
            m_PollTimer.Toggle(true);
            // Switches to Chosen only if it is not already the poll type, so an ongoing Chosen
            // poll keeps its timeout count.
            if (m_PollType != PollType.Chosen)
            {
                ChangePollType(PollType.Chosen);
            }
        }
    }
    protected override void EndMatch()
    {
        TogglePollTimer(false);
        // The poll is cleared before m_HasQuit is set, because ChangePollType does nothing once
        // the quit flag is true.
        ChangePollType(PollType.None);
        m_HasQuit = true;
        // The server is told the match ended only when the match is over and the challenge is not
        // in the Quit state.
        if (m_Match.MatchOver && MonoSingleton<Kimura>.Instance.Challenge.CurrentState != ChallengeState.Quit)
        {
            MonoSingleton<Kimura>.Instance.EndMatch();
        }
        base.EndMatch();
    }
    #endregion

    #region Listeners
    public override void OnLockPressed()
    {
        // Does not call the base version. Locking here means posting the selection and waiting for
        // the server to accept it.
        m_Hud.ToggleLock(false);
        SetOwnSkills();
    }

    /// <summary>
    /// Rolls the random secondary effects before the skill is posted. For Critical or Evade, a roll
    /// from GetRandom(0, 100) below Value1 sets EffectCount to 1, so with Value1 30 a roll of 12
    /// succeeds. For Combo, EffectCount comes from GetRandom(0, Value1 + 1), so Value1 3 calls
    /// GetRandom(0, 4).
    /// </summary>
    private void UpdateRandoms(CombatSkillItem skill)
    {
        SecondaryEffect eff = skill.Skill.Secondary;
        if (eff.Attribute != SecondaryType.None)
        {
            if (eff.Attribute == SecondaryType.Critical || eff.Attribute == SecondaryType.Evade)
            {
                skill.Skill.SecondaryUsed = true;
                int cri = Utilities.GetRandom(0, 100);
                if (cri < eff.Value1)
                {
                    skill.Skill.EffectCount = 1;
                }
            }
            else if (eff.Attribute == SecondaryType.Combo)
            {
                int count = Utilities.GetRandom(0, (int)eff.Value1 + 1);
                skill.Skill.SecondaryUsed = true;
                skill.Skill.EffectActive = true;
                skill.Skill.EffectCount = count;
            }
        }
    }

    private void SetOwnSkills()
    {
        List<CombatSkillItem> hudSkills = m_Hud.GetPlayerSkills();
        List<Skill> skills = new List<Skill>();
        for (int i = 0; i < hudSkills.Count; i++)
        {
            if (hudSkills[i].IsSelected)
            {
                UpdateRandoms(hudSkills[i]);
                skills.Add(hudSkills[i].Skill);
            }
        }

        // Every player skill item has its input disabled, including unselected ones, so the choice
        // cannot change after posting.
        m_Hud.GetPlayerSkills().ForEach(s => { s.DisableInput(); });

        Log(1, "Setting own skills : " + skills.Count);
        m_LeftTurn.SetSkills(m_Hud.GetPlayerSkills());
        PostChosen(skills);
    }

    private void PostChosen(List<Skill> skills)
    {
        m_PostType = PostType.Chosen;
        Log(1, "On Post chosen : " + m_Match.Rounds.Count + ", " + m_Match.TurnCount + " ~~~~ " + m_PostType + " ~~~~ ");
        //Post chosen
        if (!m_LeftLock)
        {
            JsonObject json = PvPSerialiser.SerialiseChosenSkills(skills);

            MonoSingleton<Kimura>.Instance.PostChosen(m_Match.Rounds.Count, m_Match.TurnCount, json, delegate
            {
                m_Hud.ToggleLock(false);
                m_LeftLock = true;
                (PrefabSingleton<SFXManager>.Instance).Lock();
                m_PostType = PostType.None;
                Log(1, "OnPostChosen[Success] ~~ PostType = " + m_PostType + " ~~ Locking left : " + m_LeftLock);
                CheckLocks();
            }, () => PostChosen(skills));
        }
        else
        {
            CheckLocks();
        }
    }

    private void SetOpponentSkills()
    {
        // Does nothing until a Chosen poll has supplied the opponent's skills.
        if (m_OpponentChosen == null)
        {
            //If we don't have opponent skills at all, there is a problem
            return;
        }

        Log(1, "Setting opponent skills");
        for (int i = 0; i < m_OpponentChosen.Count; i++)
        {
            List<CombatSkillItem> hudSkills = m_Hud.GetOpponentSkills();
            for (int j = 0; j < hudSkills.Count; j++)
            {
                // Same slot matching as the computer opponent uses: the first unselected HUD slot
                // holding the skill is highlighted, and its stamina is added to the right turn.
                if (m_OpponentChosen[i] == hudSkills[j].Skill && !hudSkills[j].IsSelected)
                {
                    Log(1, "Selected opp skill = " + hudSkills[j].Skill.Move.Id);
                    m_Hud.HighlightOpponentSkill(j, false);
                    m_RightTurn.AddItem(m_OpponentChosen[i].Stamina);
                    break;
                }
            }
        }
    }

    public override void OnSkipPressed()
    {
        // The server is told about the quit before the base skip handling runs.
        MonoSingleton<Kimura>.Instance.QuitMatch();
        base.OnSkipPressed();
    }
    #endregion

    #region Logging
    public void Log(int seriousness, string message)
    {
        if (m_AllowLogs)
        {
            // 0 writes a log, 1 a warning and 2 an error. Any other level writes nothing.
            switch (seriousness)
            {
                case 0:
                    Debug.Log(message);
                    break;
                case 1:
                    Debug.LogWarning(message);
                    break;
                case 2:
                    Debug.LogError(message);
                    break;
            }
        }
    }
    #endregion
}
