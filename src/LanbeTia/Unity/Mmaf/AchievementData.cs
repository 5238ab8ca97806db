/*
 * Holds the game's achievement definitions as a Unity asset and keeps the player's progress in
 * step with Google Play Games in both directions. OnEnable gathers the combat, training and deck
 * requirement lists into one list and lets each achievement link to its requirement from it.
 * UpdateActive passes a tracker object to every defined achievement the user has state for, then
 * calls SendAchievements. When the user is logged in, SendAchievements signs in to Google Play,
 * loads the online achievements and hands them to UpdateOnlineAchievements. That method raises
 * local progress to the server's claim and reports any local progress beyond it back to the
 * server.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using LanbeTia.Unity.Json;
using UnityEngine.SocialPlatforms;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class AchievementData : ScriptableObject
    {
        // vars
        [SerializeField] private List<Achievement> m_Achievements;
        /// <summary>
        /// Requirement lists kept separately by kind; OnEnable merges them so an achievement can
        /// link to a requirement of any kind.
        /// </summary>
        [SerializeField] private List<TrainingRequirement> m_Training;
        [SerializeField] private List<CombatRequirement> m_Combat;
        [SerializeField] private List<DeckRequirement> m_Deck;

        //props
        public List<Achievement> Achievements { get{ return m_Achievements.Clone(); } }

        //methods
        void OnEnable()
        {
            // The merged order is combat, then training, then deck, and every achievement receives
            // the whole list in LinkRequirement.
            List<Requirement> reqs = new List<Requirement>();
            reqs.AddRange(m_Combat.Cast<Requirement> ().ToList());
            reqs.AddRange(m_Training.Cast<Requirement> ().ToList());
            reqs.AddRange(m_Deck.Cast<Requirement> ().ToList());

            for(int i = 0; i < m_Achievements.Count; i++)
            {
                m_Achievements[i].LinkRequirement(reqs);
            }
        }

        void OnDisable()
        {

        }

        public Achievement GetAchievement(string id)
        {
            // Lookup by the game's own id, as opposed to the store ids matched by
            // GetPlatformAchievement.
            return m_Achievements.FindById (id);
        }

        public Achievement GetPlatformAchievement(string id)
        {
            // Matches either store id, so one lookup serves both platforms; List.Find returns null
            // when nothing matches, which UpdateOnlineAchievements checks.
            return m_Achievements.Find(a => a.GoogleId == id || a.AppleId == id);
        }

        public void UpdateActive(object obj)
        {
            // Called before States is read.
            GameState.User.Achievements.Initialise();

            // A state whose id has no matching definition yields null and is filtered out, so only
            // defined achievements receive the tracker.
            List<Achievement> achieves = GameState.User.Achievements.States.Extract(s => GetAchievement(s.Id)).FindAll(a => a != null);
            achieves.ForEach(c => { c.UpdateRequirement(obj); });

            SendAchievements();
        }
            
        public void SendAchievements()
        {
            // With no user there is nothing to send, and a logged-out user skips the online sync
            // entirely.
            if(GameState.User != null)
            {
                if (GameState.User.Network.LoggedIn == true)
                {
                    // UpdateOnlineAchievements is passed as the callback, so it runs only once the
                    // online list has loaded.
                    GetOnlineAchievements(UpdateOnlineAchievements);
                }
            }
        }

        /// <summary>
        /// A user already marked logged in gets a fresh login attempt, and the UI opens only if
        /// that attempt returns an authenticated user; otherwise LoginFail logs them out and
        /// invokes fail.
        /// </summary>
        public static void ShowAchievements(Action fail)
        {
            if (GameState.User.Network.LoggedIn == true)
            {
                GameState.User.Network.AttemptLogin(
                    (user) =>
                    {
                        if (user != null && user.authenticated == true)
                        {
                            Social.ShowAchievementsUI();
                        }
                        else
                        {
                            LoginFail(fail);
                        }
                    }
                );
            }
            else
            {
                // Not logged in: fail is invoked without any sign-in attempt.
                fail.AttemptInvoke();
            }
        }   

        void GetOnlineAchievements(Action<IAchievement[]> callback)
        {
            // On a failed Google sign-in the user is logged out through LoginFail and callback is
            // never invoked.
            GameState.User.Network.AttemptGoogleLogin(
                (user) =>
                {
                    if (user != null && user.authenticated == true)
                    {
                        GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements(callback);
                    }
                    else
                    {
                        LoginFail();
                    }
                }
            );
        }

        static void GetOnlineAchievements()
        {
        }

        /// <summary>
        /// Shared failure path for both sign-in flows; GetOnlineAchievements calls it without a
        /// fail action.
        /// </summary>
        static void LoginFail(Action fail = null)
        {
            Debug.Log("Failed user check on achievement send");
            GameState.User.Network.Logout();
            fail.AttemptInvoke();
        }

        /// <summary>
        /// Entries with no local definition or no local state are skipped, as are entries the
        /// server already shows as completed.
        /// </summary>
        void UpdateOnlineAchievements(IAchievement[] achieves)
        {
            if(achieves == null)
            {
                return;
            }

            foreach (IAchievement achieve in achieves)
            {
                if (achieve == null)
                {
                    continue;
                }

                string platId = achieve.id;
                Achievement data = this.GetPlatformAchievement(platId);

                //Check all achievements and report their progress to GooglePlayGames
                if (data != null)
                {
                    AchievementState state = GameState.User.Achievements.GetAchievement(data.Id);

                    // Update local/device achievment state with online/official stored state
                    if (data != null && state != null)
                    {
                        if (achieve.completed == false)
                        {
                            // Completion on either side is enough to report full completion to the
                            // server.
                            if (achieve.percentCompleted == 100 || state.IsComplete == true)
                            {
                                Social.ReportProgress(platId, 100.0, success => { });
                            }
                            else
                            {
                                double onlineProgress = achieve.percentCompleted;

                                // NaN is treated as no online progress so the comparison below has
                                // a real number to work with.
                                if (double.IsNaN(onlineProgress) == true)
                                {
                                    onlineProgress = 0;
                                }

                                // Percent is scaled into requirement units by Max: 25 percent of
                                // Max 20 claims 5 units.
                                if (data.Requirement != null)
                                {
                                    // Convert percent completed into device progress
                                    double onlineProgressClaimed = (onlineProgress * data.Requirement.Max) * 0.01d;

                                    //State progress is less than the online progress, update local progress
                                    if (onlineProgressClaimed > state.Progress)
                                    {
                                        // With 5 units claimed and local Progress 3, IncreaseBy
                                        // receives 2, bringing local progress up to the server's.
                                        double onlinePrgoress = (onlineProgressClaimed - state.Progress);
                                        data.IncreaseBy(onlinePrgoress);

                                        // The state is read again so ReportDeviceProgress sees the
                                        // progress after IncreaseBy.
                                        state = GameState.User.Achievements.GetAchievement(data.Id);
                                    }

                                    // Runs whether or not local progress was raised, so local
                                    // progress above the server's claim is sent up.
                                    ReportDeviceProgress(platId, data, state, onlineProgressClaimed);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends only the part of local progress beyond onlineValue, truncated to int and floored
        /// at 0: Progress 7 against 5 claimed gives 2, while Progress 5.6 against 5 gives 0 and
        /// sends nothing.
        /// </summary>
        static void ReportDeviceProgress(string platformId, Achievement  data, AchievementState state, double onlineValue)
        {
            int total = Mathf.Max((int)(state.Progress - onlineValue), 0);

            if (data.Increment == true)
            {
                if (total > 0)
                {
                    // Incremental achievements have the difference added on the server.
                    GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(platformId, total, success => { });
                }
            }
            else
            {
                if(total >= 1)
                {
                    // Non-incremental achievements are reported complete once local progress is at
                    // least one whole unit ahead.
                    Social.ReportProgress(platformId, 100.0, success => { });
                }
            }
        }

        void AchievementReportResult(string log)
        {
            Debug.Log("Achievement Report: " + log);
        }
    }
}
