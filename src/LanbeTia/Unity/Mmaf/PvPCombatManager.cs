/*
 * Runs a networked player-versus-player fight by trading each turn's hand and chosen skills with
 * the server through MonoSingleton<Kimura> and polling for the opponent's side. Each turn,
 * GetNewSkills draws the player's hand and PostInitialise posts it. Once the post succeeds, the
 * poll timer first asks for the opponent's hand and then for the opponent's chosen skills.
 * ChangePollType swaps the timer's single Complete handler between these stages, and each tick
 * disables the timer until the next stage or retry re-arms it. The player's choice goes out
 * through SetOwnSkills and PostChosen, and base turn resolution runs once both m_LeftLock and
 * m_RightLock are set. A shared counter ends the match through TimeOut after too many polls in one
 * stage, and EndMatch stops polling for good by setting m_HasQuit.
 */
namespace LanbeTia.Unity.Mmaf
{
    //------------------------------------------------------------------------------------------------------------------------------
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using Json;
    //------------------------------------------------------------------------------------------------------------------------------
    public class PvPCombatManager : CombatManager
    {
        /// <summary>
        /// Selects which server query the poll timer's Complete event runs; None attaches no
        /// handler.
        /// </summary>
        private enum PollType { None, Init, Chosen, IBR }
        /// <summary>
        /// Records which post is in flight; each successful post sets it back to None.
        /// </summary>
        private enum PostType { None, Init, Chosen, IBR }
        /// <summary>
        /// Number of poll ticks allowed in one stage; the 61st consecutive tick of the same stage
        /// makes CheckForTimeout end the match.
        /// </summary>
        private const int TimeoutMax = 60;
        /// <summary>
        /// Log prints nothing unless this is true, and it starts false.
        /// </summary>
        private bool m_AllowLogs = false;

        /// <summary>
        /// Opponent's chosen skills for the current turn. Cleared in GetNewSkills and at each
        /// chosen poll, it stays null until a chosen poll returns data, and SetOpponentSkills does
        /// nothing while it is null.
        /// </summary>
        private List<Skill> m_OpponentChosen;

        /// <summary>
        /// Drives every poll: Update advances it each frame, and ChangePollType leaves at most one
        /// Complete handler attached.
        /// </summary>
        private Timer m_PollTimer;

        /// <summary>
        /// Current turn's hands: the player's come from GetHand in GetNewSkills, and the opponent's
        /// come from the init poll response.
        /// </summary>
        private List<Skill>  m_PlayerSkills;
        private List<Skill>  m_PlayerFeints;
        private List<Skill>  m_OpponentSkills;
        private List<Skill>  m_OpponentFeints;

        /// <summary>
        /// Lets base.OnTurnComplete run only once per turn even if OnTurnComplete is called again;
        /// GetNewSkills clears it.
        /// </summary>
        private bool  m_TurnLocked;
        /// <summary>
        /// Consecutive poll ticks in the current stage. ChangePollType resets it only when the
        /// stage changes, so retries of the same stage keep counting toward TimeoutMax.
        /// </summary>
        private int   m_TimeoutCounter;
        /// <summary>
        /// Once true, ChangePollType only clears handlers and never re-arms the timer, and
        /// OnChosenPollTimer returns at once.
        /// </summary>
        private bool  m_HasQuit = false;

        private PollType m_PollType;
        private PostType m_PostType;

        //------------------------------------------------------------------------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
            m_TimeoutCounter = 0;
            m_HasQuit = false;
        }
        protected override void Update()
        {
            if (this != null)
            {
                base.Update();
                // Advancing the poll timer by frame time is what eventually raises its Complete
                // event and runs the current stage's handler.
                m_PollTimer.Update(Time.deltaTime);
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        private void ChangePollType(PollType type)
        {
            if (this != null)
            {
                Log(0, "Changing Poll type to - " + type);
                // Clearing first leaves at most one handler attached, so a stage change never also
                // runs the previous stage's poll.
                m_PollTimer.ClearEvents();
                if (m_HasQuit == false)
                {
                    // A new stage gets a fresh timeout budget; re-arming the same stage after a
                    // failed or empty poll keeps the count running.
                    if (type != m_PollType)
                    {
                        m_TimeoutCounter = 0;
                    }
                    m_PollType = type;
                    Log(0, "Adding " + m_PollType + " event");
                    switch (m_PollType)
                    {
                        case PollType.Init:
                            {
                                m_PollTimer.Complete += OnInitPollTimerComplete;
                                break;
                            }
                        case PollType.Chosen:
                            {
                                m_PollTimer.Complete += OnChosenPollTimer;
                                break;
                            }
                        case PollType.IBR:
                            {
                                m_PollTimer.Complete += OnIBRTimer;
                                break;
                            }
                    }
                    // Reset before enabling so each stage or retry waits a full timer period.
                    m_PollTimer.Reset();
                    m_PollTimer.Toggle(true);
                    Log(0, "Enabling timer");
                }
            }
        }
        /// <summary>
        /// Creates the poll timer disabled, picks the player's draw mode, builds the opponent's
        /// CombatAi from the match opponent, links the two AIs to each other, then starts the first
        /// round.
        /// </summary>
        public override void Initialise(CombatFighterManager controller)
        {
            base.Initialise(controller);
            GameState.User.Leaderboard.ResetBot(true);
            m_TurnLocked = false;
            m_PollTimer  = new Timer(1);
            TogglePollTimer(false);

            DrawType ai = DrawType.Basic;
            // A full deck draws from the deck; otherwise Basic draw is used.
            if (m_PlayerAi.Fighter.Deck.IsFull)
            {
                ai = DrawType.Deck;
            }

            m_PlayerAi.SetDraw(ai);

            m_OpponentAi = new CombatAi();
            
            m_OpponentAi.Initialise(m_Match.Opponent);

            m_PlayerAi.SetOpponent(m_OpponentAi);
            m_OpponentAi.SetOpponent(m_PlayerAi);
            
            StartRound();
        }
        /// <summary>
        /// Clears the player's hand before GetNewSkills replaces it; GetNewSkills then starts the
        /// init exchange with no callback.
        /// </summary>
        protected override void StartTurn()
        {
            base.StartTurn();

            m_PlayerSkills = null;
            m_PlayerFeints = null;

            GetNewSkills(null);
        }
        /// <summary>
        /// Asks the server for the current round's attack order. The first callback gets whether
        /// the left fighter goes first, the second repeats the whole request, and the third voids
        /// the match through MatchMadeVoid.
        /// </summary>
        protected override void FlipCoin(Action callback = null)
        {
            MonoSingleton<Kimura>.Instance.AttackOrder(m_Match.Rounds.Count, (left) =>
            {
                OnCoinFlipped(left, callback);
            }, delegate
            {
                FlipCoin(callback);
            }, MatchMadeVoid);
        }
        /// <summary>
        /// If the match is not already over, awards the player the win and ends the match. Setting
        /// the challenge state to Quit makes EndMatch skip recording history and skip the server
        /// end and lobby calls.
        /// </summary>
        private void MatchMadeVoid()
        {
            if (!m_Match.MatchOver)
            {
                m_Hud.HideSkills(true, false);
                m_Match.SetResult(m_Match.Player, WinType.Any);
                MonoSingleton<Kimura>.Instance.Challenge.SetState(ChallengeState.Quit);
                CanvasSingleton<Dialogger>.Instance.CloseDialog(null);
                MatchOver();
            }
        }
        /// <summary>
        /// Left is the player's side (m_LeftTurn takes the player's skills), so leftFirst makes the
        /// player attack first; callback runs after the HUD has shown the coin result.
        /// </summary>
        private void OnCoinFlipped(bool leftFirst, Action callback)
        {
            if (leftFirst)
            {
                LeftAttack();
            }
            else
            {
                RightAttack();
            }
            m_Hud.ShowCoinStatus(m_PlayerAi.State, m_OpponentAi.State, callback);
        }
        //------------------------------------------------------------------------------------------------------------------------------
        protected override void StartRound()
        {
            m_Director.ToggleDisableableObjects(false);
            m_Hud.ToggleSkills(false);
            m_Controller.ResetFighterPositions(m_PlayerAi.Position, m_OpponentAi.Position);
            m_Match.ClearFighterEffects();
            ClearStaminaEffects();
            // The round advances before FlipCoin because the attack-order request and every post
            // are keyed by m_Match.Rounds.Count.
            m_Match.NextRound();
            FlipCoin(StartTurn);
        }
        //------------------------------------------------------------------------------------------------------------------------------
        protected override void GetNewSkills(Action callback)
        {
            Log(1,"Getting new Skills");
            m_TurnLocked = false;

            m_OpponentChosen = null;
            // GetHand returns skills in A and feints in B.
            global::Tuple<List<Skill>,List<Skill>> hand = GetHand(m_PlayerAi, m_Match.Opponent.ActiveEffects);
            m_PlayerSkills = hand.A;
            m_PlayerFeints = hand.B;
            PostInitialise(callback);
        }
        //------------------------------------------------------------------------------------------------------------------------------
        private void PostInitialise(Action callback)
        {
            // A failed post retries at once with the same callback until it succeeds, and polling
            // for the opponent's hand starts only after that success.
            m_PostType = PostType.Init;
            JsonObject json = PvPSerialiser.SerialiseInitLists(m_PlayerSkills, m_PlayerFeints);
            MonoSingleton<Kimura>.Instance.InitialiseSkills(m_Match.Rounds.Count, m_Match.TurnCount, json,
            delegate
            {
                ChangePollType(PollType.Init);
                m_PostType = PostType.None;
                callback.AttemptInvoke();
            },
            delegate
            {
                PostInitialise(callback);
            });
        }
        //------------------------------------------------------------------------------------------------------------------------------
        protected override void IBRHack()
        {
            m_OpponentIbrLock = true;
            m_PlayerIbrLock = true;
            CheckIbrLocks();
        }
        //------------------------------------------------------------------------------------------------------------------------------
        private void OnInitPollTimerComplete()
        {
            // The timer stays off while the request is out, so two polls never overlap.
            TogglePollTimer(false);
            if (CheckForTimeout() == false)
            {
                MonoSingleton<Kimura>.Instance.PollInitialise(m_Match.Rounds.Count, m_Match.TurnCount,
                delegate(JsonObject data)
                {
                    Log(1,"Skills not  null");
                    m_PollType = PollType.None;
                    m_OpponentSkills = PvPSerialiser.DeserialiseInitSkills(data["skills"]);
                    m_OpponentFeints = PvPSerialiser.DeserialiseInitSkills(data["feints"]);

                    Log(1,"m_TopSkills = " + m_OpponentSkills.Count);
                    Log(1, "m_TopFeints = " + m_OpponentFeints.Count);

                    // Ordered draws keep the server's order; every other draw mode sorts both
                    // lists locally.
                    if (m_OpponentAi.GetDraw() != DrawType.Ordered)
                    {
                        m_OpponentSkills = Sort(m_OpponentSkills);
                        m_OpponentFeints = Sort(m_OpponentFeints);
                    }
                    m_OpponentAi.SetSkills(m_OpponentSkills);
                    m_OpponentAi.ApplyWeakness(m_OpponentSkills, m_Match.Player.ActiveEffects);
                    m_OpponentAi.ApplyWeakness(m_OpponentFeints, m_Match.Player.ActiveEffects);

                    // Chosen polling starts before the HUD finishes, so the opponent's choice can
                    // arrive while the hands are still being shown.
                    ChangePollType(PollType.Chosen);
                    Log(1,"Initialising skills");
                    m_Hud.InitialiseSkills(m_PlayerSkills,m_OpponentSkills,m_PlayerFeints,m_OpponentFeints,
                    delegate
                    {
                        m_Hud.ShowSkills(true);
                        m_Hud.ToggleSkills(true);

                        UpdateSkills();
                        // The turn timer starts only in the HUD callback, so time spent laying out
                        // skills does not count against the player.
                        m_TurnTimer.Reset();
                        m_TurnTimer.Toggle(true);
                        m_Hud.ToggleTimer(true);

                        m_Hud.ToggleLock(true);

                        Log(1,"complete callback");
                    });
                },
                delegate
                {
                    ChangePollType(PollType.Init);
                });
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        private void OnChosenPollTimer()
        {
            TogglePollTimer(false);
            // After EndMatch, no further chosen request is sent.
            if (m_HasQuit) { return; }
            if (CheckForTimeout() == false)
            {
                Log(1,"Polling chosen : " + m_Match.Rounds.Count + ", " + m_Match.TurnCount);
                MonoSingleton<Kimura>.Instance.PollChosen(m_Match.Rounds.Count, m_Match.TurnCount,
                delegate(JsonObject data)
                {
                    // A reply that arrives after the stage has moved on, for example after an
                    // earlier reply set it to None, is ignored.
                    if (m_PollType == PollType.Chosen)
                    {
                        Log(1,"Checking Chosen Poll");
                        m_OpponentChosen = null;
                        Log(1,"Chosen Poll Success");
                        JsonObject skillData = data;
                        if (skillData != null)
                        {
                            Log(1,"Chosen Poll was not null : " + skillData.ToString());
                            // Setting None here makes any later reply for this turn fail the check
                            // above and be dropped.
                            m_PollType = PollType.None;
                            m_OpponentChosen = PvPSerialiser.DeserialiseChosenSkills(skillData, m_Hud,false);
                            Log(1,"Opponent has " + m_OpponentChosen.Count + " skills");
                            SetOpponentSkills();
                            // m_RightTurn receives the whole opponent HUD list, not only the
                            // chosen skills.
                            m_RightTurn.SetSkills(m_Hud.GetOpponentSkills());
                            Log(1,"Setting opponent skills");
                            // The right lock marks the opponent as ready; CheckLocks then decides
                            // whether the turn can go on.
                            m_RightLock = true; PrefabSingleton<SFXManager>.Instance.Lock();
                            Log(1,"Right lock is now : " + m_RightLock);
                            CheckLocks();
                        }
                        else
                        {
                            ChangePollType(PollType.Chosen);
                        }
                    }
                },
                delegate
                {
                    ChangePollType(PollType.Chosen);
                });
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        private void OnIBRTimer()
        {
            TogglePollTimer(false);
            if (CheckForTimeout() == false)
            {
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        private void TogglePollTimer(bool state)
        {
            m_PollTimer.Toggle(state);
            m_PollTimer.Reset();
        }
        /// <summary>
        /// Counts one poll tick and ends the match on the first tick past TimeoutMax. With
        /// TimeoutMax at 60, the counter reaching 61 calls TimeOut and returns true, so the caller
        /// sends no request.
        /// </summary>
        private bool CheckForTimeout()
        {
            m_TimeoutCounter++;
            if (m_TimeoutCounter > TimeoutMax)
            {
                TimeOut();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does nothing once the match is over. Spectators only see the dialog, while players also
        /// quit the match and leave the lobby; closing the dialog runs the HUD's FastQuit.
        /// </summary>
        public void TimeOut()
        {
            if (!m_Match.MatchOver)
            {
                m_TurnTimer.Toggle(false);

                if(m_Match.Type != MatchType.Spectate)
                {
                    MonoSingleton<Kimura>.Instance.QuitMatch();
                    MonoSingleton<Kimura>.Instance.LeaveLobby(GameState.User.Id, null, null);
                }

                Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                dialog.ForceTitle("Timeout", true);
                dialog.ForceText("One or more fighters have timed out of this match.");
                dialog.Closed += m_Hud.FastQuit;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        protected override void CheckIbrLocks()
        {
            m_OpponentIbrLock = true;
            m_PlayerIbrLock   = true;
            base.CheckIbrLocks();
        }
        /// <summary>
        /// Handles an IBR response only while polling that stage and while the poll timer is
        /// stopped. Data replaces the opponent's active effects with the decoded body-part flags
        /// and calls the base check directly, skipping the forced locks above; a null payload or
        /// either failure callback re-arms the IBR stage.
        /// </summary>
        private void OnIBRPoll(ServerResponse response)
        {
            if (m_PollType == PollType.IBR)
            {
                if (!m_PollTimer.IsEnabled)
                {
                    response.HandleResponse(delegate
                    {
                        if (response.Data != null)
                        {
                            m_PollType = PollType.None;
                            m_OpponentIbrLock = true;
                            // DeserialiseIBR writes the flags into the existing effects object and
                            // returns that same object.
                            m_Match.Opponent.ActiveEffects = PvPSerialiser.DeserialiseIBR(m_Match.Opponent.ActiveEffects, response.Data);
                            base.CheckIbrLocks();
                        }
                        else
                        {
                            ChangePollType(PollType.IBR);
                        }
                    },
                    delegate
                    {
                        ChangePollType(PollType.IBR);
                    },
                    delegate
                    {
                        ChangePollType(PollType.IBR);
                    });
                }
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        protected override void OnTurnComplete()
        {
            m_TurnTimer.Toggle(false);
            Log(1,"On turn complete : " + m_Match.Rounds.Count+ ", " + m_Match.TurnCount + " ~~~~~ " + m_PostType + " ~~~~~ ");

            Log(2,"Left = " + m_LeftLock + " | Right = " + m_RightLock + " | Turn locked = " + m_TurnLocked + " from turn compelte");

            // m_TurnLocked makes base resolution run once per turn even if this method is reached
            // again.
            if (m_LeftLock && m_RightLock && m_TurnLocked == false)
            {
                m_TurnLocked = true;
                Log(1,"Turn locked");
                base.OnTurnComplete();
            }

            if (m_LeftLock == false)
            {
                Log(1,"Turn complete called when left is false");
                m_TurnTimer.Toggle(false);
                SetOwnSkills();
            }

            Log(1,"Right lock = " + m_RightLock);

            if (m_RightLock == false)
            {
                Log(1,"poll type lock = " + m_PollType);
                // If polling is already in the Chosen stage, only the timer is re-enabled, with
                // neither the timer nor the timeout count reset.
                m_PollTimer.Toggle(true);
                if (m_PollType != PollType.Chosen)
                {
                    ChangePollType(PollType.Chosen);
                }
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        protected override void EndMatch()
        {
            TogglePollTimer(false);
            ChangePollType(PollType.None);
            m_HasQuit = true;
            // Only a finished match that was not quit records history and tells the server it
            // ended.
            if(m_Match.MatchOver && MonoSingleton<Kimura>.Instance.Challenge.CurrentState != ChallengeState.Quit)
            {
                // None and NoContest results are not added to history.
                if (m_Match.Result.WinMethod != WinType.None && m_Match.Result.WinMethod != WinType.NoContest)
                {
                    GameState.User.History.AddMatch(m_Match, MonoSingleton<Kimura>.Instance.Challenge.SessionId);
                }
                if(m_Match.Type != MatchType.Spectate)
                {
                    MonoSingleton<Kimura>.Instance.EndMatch();
                    MonoSingleton<Kimura>.Instance.LeaveLobby(GameState.User.Id, null, null);
                }
                PlayerPrefs.DeleteKey("MatchId");
                
            }
            base.EndMatch();
        }
        //------------------------------------------------------------------------------------------------------------------------------
        public override void OnLockPressed()
        {
            m_Hud.DisableLockInput(false);
            SetOwnSkills();
        }
        /// <summary>
        /// Rolls a selected skill's secondary outcome once, before it is posted, and stores it in
        /// EffectCount so the rolled values go out in rand-value; SecondaryUsed stops a second
        /// roll.
        /// </summary>
        private void UpdateRandoms(CombatSkillItem skill)
        {
            SecondaryEffect secondary =  skill.Skill.Secondary;
            if (secondary.Attribute != SecondaryType.None && !skill.Skill.SecondaryUsed)
            {
                skill.Skill.EffectCount = new List<int>();
                // Critical: one roll, and EffectCount holds a single 1 when the roll is at most
                // Value1, otherwise it stays empty. With Value1 at 25, a roll of 25 adds 1 and a
                // roll of 26 adds nothing.
                if(secondary.Attribute == SecondaryType.Critical)
                {
                    skill.Skill.SecondaryUsed = true;
                    int random =    Utilities.GetRandom(0,100);
                    if(random <= secondary.Value1)
                    {
                        skill.Skill.AddEffectCount(1);
                    }
                }
                else if (secondary.Attribute == SecondaryType.Evade)
                {
                    skill.Skill.SecondaryUsed = true;
                    // Evade: twenty separate rolls, each stored in order as 1 or 0.
                    for (int i = 0; i < 20; i++)
                    {
                        int random =    Utilities.GetRandom(0,100);
                        int effect  =   0;
                        if(random <= secondary.Value1)
                        {
                            effect   =   1;
                        }
                        skill.Skill.AddEffectCount(effect);
                    }
                }
                else if (secondary.Attribute == SecondaryType.Combo)
                {
                    // Combo: one count from GetRandom(0, Value1 + 1), with Value1 cast to int, so
                    // a Value1 of 3 passes 4 as the upper bound. Only this branch sets
                    // EffectActive, which is sent as has-rand.
                    int random =    Utilities.GetRandom(0,((int)secondary.Value1+1));
                    skill.Skill.SecondaryUsed = true;
                    skill.Skill.EffectActive = true;
                    skill.Skill.AddEffectCount(random);
                }
            }
        }
        /// <summary>
        /// Collects the selected HUD items in HUD order and rolls their randoms, then freezes every
        /// player item, hands the full list to m_LeftTurn, and posts only the selected skills.
        /// </summary>
        private void SetOwnSkills()
        {
            
            List<CombatSkillItem> items = m_Hud.GetPlayerSkills();
            List<Skill> ownSkills = new List<Skill>();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].IsSelected)
                {
                    UpdateRandoms(items[i]);
                    ownSkills.Add(items[i].Skill);
                }
            }

            // Player items become non-interactive so the selection cannot change after it is sent.
            m_Hud.GetPlayerSkills().ForEach(s => s.ToggleInteractable(false));

            Log(1,"Setting own skills : " + ownSkills.Count);
            m_LeftTurn.SetSkills(m_Hud.GetPlayerSkills());
            PostChosen(ownSkills);
        }
        //------------------------------------------------------------------------------------------------------------------------------
        private void PostChosen(List<Skill> skills)
        {
            m_PostType = PostType.Chosen;
            Log(1,"On Post chosen : " + m_Match.Rounds.Count+ ", " + m_Match.TurnCount + " ~~~~ " + m_PostType +" ~~~~ " );
            if (m_LeftLock == false)
            {
                JsonObject json = PvPSerialiser.SerialiseChosenSkills(skills);
                MonoSingleton<Kimura>.Instance.PostChosen(m_Match.Rounds.Count, m_Match.TurnCount, json,
                delegate
                {
                    m_Hud.DisableLockInput(false);
                    m_LeftLock = true; PrefabSingleton<SFXManager>.Instance.Lock();
                    m_PostType = PostType.None;
                    Log(1,"OnPostChosen[Success] ~~ PostType = " + m_PostType + " ~~ Locking left : " + m_LeftLock);
                    CheckLocks();
                },
                delegate
                {
                    // The this != null test uses Unity's destroyed-object check, so no retry is
                    // scheduled once the manager is destroyed.
                    if(this != null)
                    {
                        UnityExtensions.WaitForFrames(this, 2, delegate { PostChosen(skills); });
                    }
                });
            }
            else
            {
                CheckLocks();
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        private void SetOpponentSkills()
        {
            if(m_OpponentChosen == null)
            {
                return;
            }
            Log(1,"Setting opponent skills");;

            for (int i = 0; i < m_OpponentChosen.Count; i++)
            {
                List<CombatSkillItem> items = m_Hud.GetOpponentSkills();
                // The break leaves only this inner loop, so each chosen entry marks at most one
                // item.
                for (int j = 0; j < items.Count; j++)
                {
                    if(m_OpponentChosen[i] == items[j].Skill)
                    {
                        if (items[j].IsSelected == false)
                        {
                            Log(1,"Selected opp skill = " + items[j].Skill.Move.Id);
                            m_Hud.HighlightOpponentSkill(j,false);
                            m_RightTurn.AddItem(m_OpponentChosen[i].Stamina);
                            break;
                        }
                    }
                }
            }
        }
        //------------------------------------------------------------------------------------------------------------------------------
        public override void OnQuitPressed()
        {
            if (m_Match.Type != MatchType.Spectate)
            {
                MonoSingleton<Kimura>.Instance.QuitMatch();
                MonoSingleton<Kimura>.Instance.LeaveLobby(GameState.User.Id, null, null);
            }
                
            base.OnQuitPressed();
        }
        /// <summary>
        /// Seriousness 0 logs, 1 warns and 2 errors; any other value prints nothing.
        /// </summary>
        public void Log(int seriousness, string message)
        {
            if (m_AllowLogs == true)
            {
                switch (seriousness)
                {
                    case 0:
                    {
                        Debug.Log(message);
                        break;
                    }
                    case 1:
                    {
                        Debug.LogWarning(message);
                        break;
                    }
                    case 2:
                    {
                        Debug.LogError(message);
                        break;
                    }
                }
            }
        }
    }
}
