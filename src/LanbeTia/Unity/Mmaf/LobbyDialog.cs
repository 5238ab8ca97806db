/*
 * Puts the player in the PvP matchmaking lobby and polls until an opponent is found. A successful
 * join starts polling with the returned lobby id, and each failed poll retries while the dialog
 * exists and has not been closed. On a match the opponent goes into CombatInfo, a ranked game
 * starts and OnPolled fires. Close marks the dialog as quit, leaves the lobby if one was joined,
 * and closes only once leaving succeeds.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

namespace LanbeTia.Unity.Mmaf
{
    public class LobbyDialog : Dialog
    {
        public Action OnPolled = () => { };
        /// <summary>
        /// Set by Close so pending poll callbacks stop acting after the player quits.
        /// </summary>
        bool m_HasQuit;
        string m_LobbyId;

        protected override void Start()
        {
            base.Start();
            MMAFAnalytics.OsPvP();
            JoinLobby();
        }

        void JoinLobby()
        {
            // Joins only when no challenge is active; otherwise the dialog just reports that the
            // player is already fighting.
            if (MonoSingleton<Kimura>.Instance.Challenge == null)
            {
                MonoSingleton<Kimura>.Instance.JoinLobby(
                    (id, botTime) => PollLobby(id), () => ForceText(Kimura.Message));
                // Shows Kimura's current message at once, before either callback fires.
                ForceText(Kimura.Message);
            }
            else
            {
                SetText("User is already in a fight.");
            }
        }

        void PollLobby(string id)
        {
            // Polling stops if the challenge has been cleared in the meantime.
            if (MonoSingleton<Kimura>.Instance.Challenge == null)
            {
                return;
            }

            m_LobbyId = id;
            // No wait time is sent, so the server offers no bot here.
            MonoSingleton<Kimura>.Instance.PollLobby(
                m_LobbyId, 0,
                (fighter, username) =>
                {
                    // The this != null test uses Unity's overloaded comparison, so callbacks
                    // arriving after the dialog is destroyed do nothing.
                    if (this != null && !m_HasQuit)
                    {
                        TogglePrimaryButton(false);
                        ToggleCloseButton(false);
                        var opponent = CombatInfo.CreatePvPFighter(string.Empty, string.Empty, fighter);
                        Singleton<CombatInfo>.Instance.Opponent = opponent;
                        Singleton<CombatInfo>.Instance.StartRankedGame();
                        OnPolled.AttemptInvoke();
                    }
                },
                () =>
                {
                    if (this != null && !m_HasQuit)
                    {
                        // A failed poll retries with the stored id, so polling repeats until a
                        // match, a quit or destruction.
                        PollLobby(m_LobbyId);
                    }
                }, null);
            ForceText(Kimura.Message);
        }

        public override void Close()
        {
            TogglePrimaryButton(false);
            ToggleCloseButton(false);

            m_HasQuit = true;

            if (!string.IsNullOrEmpty(m_LobbyId))
            {
                MonoSingleton<Kimura>.Instance.LeaveLobby(
                    m_LobbyId,
                    () =>
                    {
                        MonoSingleton<Kimura>.Instance.ClearChallenge();
                        base.Close();
                    },
                    () =>
                    {
                        // If leaving fails the buttons come back so the player can try closing
                        // again; m_HasQuit stays true.
                        TogglePrimaryButton(true);
                        ToggleCloseButton(true);
                        ForceText(Kimura.Message);
                    });
                ForceText(Kimura.Message);
            }
            else
            {
                MonoSingleton<Kimura>.Instance.ClearChallenge();
                base.Close();
            }
        }
    }
}
