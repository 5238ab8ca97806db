/*
 * Runs the matchmaking wait in a lobby and then the versus reveal. Once the panel transition and
 * the player load have both reported through m_ShownAndLoadedTask, the player's fighter is shown
 * with input blocked. BeginPolling stamps the entry time, and PollLobby asks the server again
 * every Kimura.FightPollTime until it gets a ranked match, a bot fallback or a quit.
 * OnOpponentFound stops polling, shows the opponent and starts combat after four seconds. OnGoBack
 * leaves the lobby, quits other players' unfinished matches and clears the challenge. m_HasQuit
 * and m_OpponentFound keep late server replies from acting after either outcome.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using UnityEngine;

    public class LobbyVersusPanel : VersusPanel
    {
        private static string LobbyId;

        protected override bool ShowVitals => false;

        /// <summary>
        /// Set once in OnGoBack. Every poll callback checks it, so replies that arrive after
        /// cancelling are ignored.
        /// </summary>
        private bool m_HasQuit = false;
        private RectButton m_BtnCancel;
        private Task m_ShownAndLoadedTask;
        /// <summary>
        /// Lets OnOpponentFound act only once. Delayed retries check it before polling again.
        /// </summary>
        private bool m_OpponentFound = false;

        /// <summary>
        /// Null until BeginPolling runs. Update and PollLobby then show or send no elapsed time.
        /// </summary>
        private DateTime? m_Entered = null;
        /// <summary>
        /// The wait time displayed to the player: the lobby's WaitTime plus a random offset chosen
        /// in Show.
        /// </summary>
        private int m_WaitTime = 0;
        private bool m_Initialised = false;

        public event Action CleanupChallenges = () => { };

        // VersusPanel OVERRIDES
        protected override void Awake()
        {
            base.Awake();
            m_OpponentFound = false;
            m_BtnCancel = m_Transform.FindComponent<RectButton>("BtnCancel");
            // Built with a count of 2 to match its two increments, the base Show callback and
            // OnPlayerLoaded, which can come in either order. Input is blocked while the player is
            // shown and turned back on by ShowPlayer's callback.
            m_ShownAndLoadedTask = new Task(2, () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                m_FighterPanel.ShowPlayer(() => PrefabSingleton<ButtonManager>.Instance.ToggleInput());
            });
        }

        protected override void Start()
        {
            base.Start();
            // While waiting, only Cancel is visible. OnOpponentFound hides Cancel and shows
            // Continue.
            m_BtnContinue.SetActive(false);
            m_BtnCancel.SetActive(true);
        }

        private void Update()
        {
            // Update does nothing until Show's callback has set m_WaitTime and m_Initialised.
            if (!m_Initialised)
                return;

            if (m_Entered != null)
            {
                // Whole seconds since entry, truncated by the cast. For example, 7.9 seconds
                // elapsed gives 7.
                var diff = (int)(Game.Time - m_Entered.Value).TotalSeconds;
                m_ProfilePanel.SetWaitTime(m_WaitTime, diff);
            }
        }

        public override void Show(TransitionDirection direction, Action callback)
        {
            base.Show(direction, () =>
            {
                m_ShownAndLoadedTask.Increment();
                callback.AttemptInvoke();
                // Adds a random offset from GetRandom(-6, 7) to the lobby's wait time, so the
                // displayed wait varies from join to join.
                m_WaitTime = LobbyVersusHud.WaitTime + Utilities.GetRandom(-6, 7);
                m_Initialised = true;
            });

            // The opponent slot starts empty until a match is found.
            m_ProfilePanel.InitialiseOpponent(null, ShowVitals);
        }

        public void BeginPolling()
        {
            // The entry time drives both the wait display in Update and the elapsed seconds sent
            // with each poll.
            m_Entered = Game.Time;
            PollLobby();
        }

        protected override void OnPlayerLoaded()
        {
            base.OnPlayerLoaded();
            m_ShownAndLoadedTask.Increment();
        }

        protected override void OnGoToCombat()
        {
            // At this point, we're not sure whether it's a ranked game.
            // That said, if the user has any tournaments it must be ranked.
            if (GameState.User.Tournaments.States.Count > 0)
            {
                // The arena is only randomised when the user has tournament states.
                Singleton<CombatInfo>.Instance.RandomiseArena();
            }
            else
            {
                // This needs a current challenge, since GetArenaType is called on it directly.
                Singleton<CombatInfo>.Instance.ArenaType = MonoSingleton<Kimura>.Instance.Challenge.GetArenaType();
            }

            base.OnGoToCombat();
        }

        protected override void OnGoBack()
        {
            // Stops this panel's coroutines and hides both buttons so nothing else can be pressed
            // while leaving.
            StopAllCoroutines();
            m_BtnContinue.SetActive(false);
            m_BtnCancel.SetActive(false);

            // The flag is set before any server call so that poll replies still in flight are
            // dropped.
            m_HasQuit = true;
            Singleton<MMAFAnalytics>.Instance.LobbyCancelled();
            CanvasSingleton<Server>.Instance.RemoveAllNuggets(CallType.Lobby, true);

            // Both outcomes quit unfinished matches, then clear the challenge and go back. The
            // failure path waits two seconds first if the panel still exists. The this != null
            // checks cover a panel that Unity has already destroyed.
            MonoSingleton<Kimura>.Instance.LeaveLobby(LobbyVersusHud.LobbyId, () =>
            {
                if (this != null)
                {
                    QuitAllMatches(() =>
                    {
                        ClearChallengeAndGoBack();
                    });

                }
            }, () =>
            {
                if (this != null)
                {
                    QuitAllMatches(() =>
                    {
                        if (this != null)
                            this.WaitFor(2f, ClearChallengeAndGoBack);
                        else
                        {
                            ClearChallengeAndGoBack();
                        }
                    });
                }
            });
        }
        // END --- VersusPanel OVERRIDES

        private void QuitAllMatches(Action callback)
        {
            // Walks each unfinished match from the server and reads its _id, then each fighter's
            // fighterId and data.state.u. It quits the match for every fighter whose user id is
            // not the current user's. Entries missing any key are skipped. The callback runs
            // whether the loop completes, throws, or the request fails.
            MonoSingleton<Kimura>.Instance.GetAllUnfinishedMatches((data) =>
            {
                try
                {
                    if (data != null)
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (data[i].Contains("_id"))
                            {
                                var matchId = data[i]["_id"].String;
                                if (data[i].Contains("fighters"))
                                {
                                    var fightersArray = data[i]["fighters"];
                                    for (int j = 0; j < fightersArray.Count; j++)
                                    {
                                        if (fightersArray[j].Contains("fighterId"))
                                        {
                                            var fighterId = fightersArray[j]["fighterId"].String;

                                            if (fightersArray[j].Contains("data") &&
                                                fightersArray[j]["data"].Contains("state") &&
                                                fightersArray[j]["data"]["state"].Contains("u"))
                                            {
                                                var userId = fightersArray[j]["data"]["state"]["u"].String;

                                                // For example, a match with fighters whose state
                                                // users are the current user and another player is
                                                // quit only for the other player's fighter.
                                                if (userId != GameState.User.Id)
                                                {
                                                    MonoSingleton<Kimura>.Instance.QuitMatch(userId, fighterId, matchId);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    callback.AttemptInvoke();

                }
                catch
                {
                    callback.AttemptInvoke();
                }


            },
           () =>
           {
               callback.AttemptInvoke();
           });
        }

        /// <summary>
        /// Calls base.OnGoBack directly. Calling this class's override would start the whole leave
        /// sequence again.
        /// </summary>
        private void ClearChallengeAndGoBack () {
            MonoSingleton<Kimura>.Instance.ClearChallenge();
            base.OnGoBack();
        }

        private void PollLobby()
        {
            // PollLobby is re-entered from delayed callbacks, so it first checks that the panel
            // has not been destroyed.
            if (this != null)
            {
                // Polling stops for good once the challenge is cleared, for example by
                // ClearChallengeAndGoBack or by SpawnLobby's close action.
                if (MonoSingleton<Kimura>.Instance.Challenge == null)
                    return;

                var elapsed = 0;
                if (m_Entered != null)
                {
                    var diff = Game.Time - m_Entered.Value;
                    elapsed = (int)diff.TotalSeconds;
                }

                // Three outcomes are handled. A found player sets up a ranked game. No result yet
                // schedules a retry after FightPollTime. The third sets up an offline bot game
                // with the returned profile and leaves the lobby.
                MonoSingleton<Kimura>.Instance.PollLobby(LobbyVersusHud.LobbyId, elapsed,
                (profile, username) =>
                {
                    if (this != null && !m_HasQuit)
                    {
                        var challenge = new ChallengeableUser();
                        challenge.SetUserId(profile.State.UserId);
                        challenge.SetUsername(username);
                        challenge.SetFighter(profile);
                        // The opponent and ranked game are set straight from the polled profile.
                        // After GetFriendInfo deserialises fuller data they are set again, and
                        // both of its failure callbacks still proceed with the profile-only
                        // fighter.
                        Singleton<CombatInfo>.Instance.Opponent = challenge.Fighter;
                        Singleton<CombatInfo>.Instance.StartRankedGame();
                        MonoSingleton<Kimura>.Instance.GetFriendInfo(challenge.UserId,
                            data =>
                            {
                                challenge.Deserialise(data);
                                challenge.OnDeserialised();
                                Singleton<CombatInfo>.Instance.Opponent = challenge.Fighter;
                                Singleton<CombatInfo>.Instance.StartRankedGame();
                                OnOpponentFound(challenge.Fighter);
                            },
                            () => OnOpponentFound(challenge.Fighter),
                            () => OnOpponentFound(challenge.Fighter));
                    }
                },
                () =>
                {
                    if (this != null && !m_HasQuit)
                        this.WaitFor(Kimura.FightPollTime, () =>
                        {
                            Debug.Log("Going again");
                            // Skips the retry if an opponent arrived during the wait.
                            if (!m_OpponentFound)
                            {
                                PollLobby();
                            }
                        });
                },
                (profile, username) =>
                {
                    if (this != null && !m_HasQuit)
                    {
                        var challenge = new ChallengeableUser();
                        challenge.SetUserId(profile.State.UserId);
                        challenge.SetUsername(username);
                        challenge.SetFighter(profile);

                        MonoSingleton<Kimura>.Instance.GetFriendInfo(challenge.UserId,
                            data =>
                            {
                                challenge.Deserialise(data);
                                challenge.OnDeserialised();
                                Singleton<CombatInfo>.Instance.Opponent = challenge.Fighter;
                                // Starts a bot game against the returned profile. The lobby is
                                // left with empty callbacks, and the reveal does not wait for that
                                // call to finish.
                                Singleton<CombatInfo>.Instance.StartOfflineBotGame(AiType.Calculating);

                                // Leave the lobby
                                MonoSingleton<Kimura>.Instance.LeaveLobby(LobbyVersusHud.LobbyId, () =>
                                {

                                }, () =>
                                {

                                });

                                OnOpponentFound(challenge.Fighter);
                            },
                            () =>
                            {
                                // In the bot branch, unlike the ranked one, a failed GetFriendInfo
                                // retries polling instead of proceeding.
                                if (this != null && !m_HasQuit)
                                    this.WaitFor(Kimura.FightPollTime, () =>
                                    {
                                        Debug.Log("Going again");
                                        if (!m_OpponentFound)
                                        {
                                            PollLobby();
                                        }
                                    });
                            },
                            () =>
                            {
                                if (this != null && !m_HasQuit)
                                    this.WaitFor(Kimura.FightPollTime, () =>
                                    {
                                        Debug.Log("Going again");
                                        if (!m_OpponentFound)
                                        {
                                            PollLobby();
                                        }
                                    });
                            });
                    }
                });
            }
        }

        private void OnOpponentFound(FighterProfile opponent)
        {
            // This runs before the guard, so even a duplicate call stops pending retries and drops
            // queued lobby calls.
            StopAllCoroutines();
            CanvasSingleton<Server>.Instance.RemoveAllNuggets(CallType.Lobby, true);

            if (!m_OpponentFound)
            {
                m_OpponentFound = true;
                m_BtnCancel.SetActive(false);
                // The event starts with an empty handler, so raising it with no subscribers does
                // not throw.
                CleanupChallenges();
                SetOpponent(opponent, () =>
                {
                    m_FighterPanel.ShowOpponent(() =>
                    {
                        // Combat starts four seconds after the opponent has been shown. Continue
                        // appears straight away.
                        this.WaitFor(4f, OnGoToCombat);
                        m_BtnContinue.SetActive(true);
                    });
                });
            }
        }
    }
}
