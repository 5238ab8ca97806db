/*
 * Joins a ranked lobby and hands over to the lobby panel. The static SpawnLobby opens a spinner
 * dialog and first leaves any lobby the user is in. On either outcome it joins a tournament lobby
 * or a league lobby. A successful join stores the wait time and, after a one-second pause, the
 * lobby id in static properties that LobbyVersusPanel reads, then closes the dialog and calls the
 * caller's navigation action. On the instance side, Awake hooks the panel's cleanup event,
 * OnScreenBegun starts polling, and leaving goes back to the previous HUD.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using UnityEngine.UI;

    using UnityEngine;

    public class LobbyVersusHud : VersusHud
    {
        private LobbyVersusPanel m_LobbyPanel;

        /// <summary>
        /// These are static so that the panel created later can read them. Each is written only on
        /// a successful join: WaitTime in the join callback, and LobbyId just before goToLobbyHud
        /// runs.
        /// </summary>
        public static string LobbyId { get; private set; }
        public static int WaitTime { get; private set; }

        // VersusHud OVERRIDES
        protected override void Awake()
        {
            base.Awake();
            // m_VersusPanel must be a LobbyVersusPanel, because the next line uses the cast result
            // directly.
            m_LobbyPanel = m_VersusPanel as LobbyVersusPanel;
            m_LobbyPanel.CleanupChallenges += CleanupChallenges;
        }

        protected override void OnScreenBegun()
        {
            base.OnScreenBegun();
            // Polling starts only once the screen has begun. BeginPolling also stamps the entry
            // time that the panel's wait display and poll requests use.
            m_LobbyPanel.BeginPolling();
        }

        protected override void LeaveScreen()
        {
            ToScreen(MonoSingleton<SceneController>.Instance.PreviousHud);
        }
        // END --- VersusHud OVERRIDES

        public static void SpawnLobby(Action goToLobbyHud, Tournament tournament = null)
        {
            // Display a spinner whilst lobby is joined/spawned.
            var dialog = CanvasSingleton<Dialogger>.Instance.InfoSpinner();
            dialog.SetText("server-lobby-joining");
            dialog.SetTitle("lobby");
            dialog.ToggleBtnPrimary(false);

            // This undoes a pending join. It stops the current HUD's coroutines
            // (OnJoinLobbySuccess schedules its delayed close on that HUD), clears the challenge,
            // drops queued lobby server calls and leaves the lobby. Both the close button and the
            // Closed event run it.
            Action close = () =>
            {
                MonoSingleton<SceneController>.Instance.Hud.StopAllCoroutines();
                dialog.ClearClosed();

                MonoSingleton<Kimura>.Instance.ClearChallenge();
                CanvasSingleton<Server>.Instance.RemoveAllNuggets(CallType.Lobby);
                MonoSingleton<Kimura>.Instance.LeaveLobby(GameState.User.Id);
            };

            dialog.BtnClose += () =>
            {
                close.Invoke();
                dialog.Close();
            };

            // Covers ways of closing the dialog other than its close button.
            dialog.Closed += close;

            Action innerGoToLobbyHud = () => OnJoinLobby(dialog, goToLobbyHud, tournament);
            // The same continuation is given for success and failure, so the join goes ahead
            // whether or not the user was in a lobby before.
            MonoSingleton<Kimura>.Instance.LeaveLobby(GameState.User.Id, innerGoToLobbyHud, innerGoToLobbyHud);

            MMAFAnalytics.OsPvP();
        }

        private static void OnJoinLobby(Dialog dialog, Action goToLobbyHud, Tournament tournament)
        {
            // A join is attempted only when no challenge is active. Otherwise the dialog shows a
            // message and nothing is joined.
            if (MonoSingleton<Kimura>.Instance.Challenge == null)
            {
                if (tournament != null)
                {
                    MonoSingleton<Kimura>.Instance.JoinTournamentLobby(tournament.Id,
                        (lobbyId, time) =>
                        {
                            // WaitTime is set before the success path so it is ready when
                            // LobbyVersusPanel.Show reads it.
                            WaitTime = time;
                            OnJoinLobbySuccess(dialog, goToLobbyHud, lobbyId);
                        }, () =>
                        {
                            OnJoinLobbyFail(dialog);
                        });
                }
                else
                {
                    MonoSingleton<Kimura>.Instance.JoinLeagueLobby((lobbyId, time) =>
                    {
                        WaitTime = time;
                        OnJoinLobbySuccess(dialog, goToLobbyHud, lobbyId);
                    }, () =>
                    {
                        OnJoinLobbyFail(dialog);
                    });
                }

                // Shows Kimura.Message as it stands right after the join request is made. The
                // failure path shows it again.
                dialog.ForceText(Kimura.Message);
            }
            else
            {
                dialog.SetText("User is already in a fight.");
            }
        }

        private static void OnJoinLobbySuccess(Dialog dialog, Action goToLobbyHud, string lobbyId)
        {
            // Both buttons are hidden so the join can't be cancelled during the one-second pause
            // before navigating.
            dialog.ToggleBtnClose(false);
            dialog.ToggleBtnPrimary(false);

            MonoSingleton<SceneController>.Instance.Hud.WaitFor(1f, () =>
            {
                // The dialog may already be gone by the end of the delay, so it is closed only if
                // it still exists. LobbyId and navigation go ahead either way.
                if (dialog != null)
                {
                    dialog.ClearClosed();
                    dialog.Close();
                }
                LobbyId = lobbyId;
                goToLobbyHud.AttemptInvoke();
            });
        }

        private static void OnJoinLobbyFail(Dialog dialog)
        {
            if(dialog != null)
            {
                // On failure the dialog stays open, showing the server message.
                dialog.ClearClosed();
                dialog.ForceText(Kimura.Message);
            }            
        }
    }
}
