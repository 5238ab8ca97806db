/*
 * Runs one friend challenge inside a confirm dialog, in either direction. The caller first gives
 * the other side with SetOpponent, for a challenge we send, or SetChallenge, for one we received,
 * and then calls SetState. SetState either starts our request or answers the opponent's message.
 * m_State decides what the primary, secondary and close buttons do. Every server answer runs
 * through Answered, so once m_HasQuit is set, nothing that arrives later changes the dialog. Each
 * path ends in one of two ways: PollMatch finds the opponent's fighter and raises FoundMatch, or
 * End leaves only the close button and Quit raises Cleanup.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// A friend challenge from start to match. Ours is sent and waits for an answer, with cancel;
    /// theirs asks to accept or decline. Once accepted the match is polled for the opponent's
    /// fighter, and FoundMatch is raised. Cleanup is raised when the challenge ends without one.
    /// </summary>
    public class ChallengeDialog : DialogConfirm
    {
        #region Events

        /// <summary>
        /// Raised only by Quit: from End, and from Cancel when the dialog closes at once. It is
        /// never raised after a match is found.
        /// </summary>
        public event Action Cleanup = delegate { };
        /// <summary>
        /// Raised only from PollMatch, after CombatInfo has its opponent and the friend game has
        /// started. m_HasQuit is set just before, so no later answer runs.
        /// </summary>
        public event Action FoundMatch = delegate { };

        #endregion

        #region Fields

        /// <summary>
        /// Picks the button behaviour in OnBtnPrimary, OnBtnSecondary and OnBtnClose. End sets it
        /// to None, so after that every button falls through to the base dialog.
        /// </summary>
        private ChallengeState m_State;
        private ChallengeMessage m_Challenge;

        private string m_OpponentId;
        private string m_OpponentFighterId;
        private string m_OpponentName;
        private string m_OpponentFighterName;
        /// <summary>
        /// Only SetChallenge fills this. For our own challenge it stays empty, and CreateMessage
        /// takes the session from Kimura's Challenge once there is one.
        /// </summary>
        private string m_SessionId = string.Empty;

        /// <summary>
        /// Set once the challenge has ended, so server answers still on their way are ignored.
        /// </summary>
        private bool m_HasQuit;

        #endregion

        /// <summary>
        /// The friend ours goes to.
        /// </summary>
        public void SetOpponent(ChallengeableUser opponent)
        {
            m_OpponentId = opponent.UserId;
            m_OpponentFighterId = opponent.FighterId;
            m_OpponentName = opponent.Username;
            // A user without a fighter gives an empty fighter name, so the texts formatted with it
            // never get null.
            m_OpponentFighterName = opponent.Fighter != null ? opponent.Fighter.Name : string.Empty;
        }

        /// <summary>
        /// The message the opponent sent; its sender is the opponent.
        /// </summary>
        public void SetChallenge(ChallengeMessage challenge)
        {
            m_OpponentId = challenge.UserId;
            m_OpponentFighterId = challenge.FighterId;
            m_OpponentName = challenge.Username;
            m_OpponentFighterName = challenge.FighterName;
            m_SessionId = challenge.SessionId;
            m_Challenge = challenge;
        }

        /// <summary>
        /// Requesting sends ours; the other states answer the opponent's message.
        /// </summary>
        public void SetState(ChallengeState state)
        {
            m_State = state;
            SetTitle("server-challenge");

            switch (state)
            {
                // m_State stays Requesting while the request is out and after it has been sent, so
                // IsWaiting holds and the primary or close button cancels.
                case ChallengeState.Requesting:
                    SendRequest();
                    break;

                case ChallengeState.Request:
                    // Both buttons are shown here, and close is shown with them. Primary accepts,
                    // while secondary or close declines.
                    MonoSingleton<Kimura>.Instance.HandleChallengeRequest(m_Challenge);
                    SetText("server-challenge-request", m_OpponentName, m_OpponentFighterName);
                    SetBtnPrimaryText("server-challenge-accept");
                    SetBtnSecondaryText("server-challenge-decline");
                    ToggleButtons(true, true);
                    break;

                // The opponent accepted ours, so this side now joins the match. All buttons are
                // hidden while the join goes to the server.
                case ChallengeState.Accept:
                    MonoSingleton<Kimura>.Instance.HandleChallengeAccept(m_Challenge);
                    SetText("server-challenge-accepted", m_OpponentName, m_OpponentFighterName);
                    ToggleButtons(false, false);
                    Join();
                    break;

                case ChallengeState.Reject:
                    MonoSingleton<Kimura>.Instance.HandleChallengeReject();
                    // A key given without args formats the text with the opponent's name and
                    // fighter name.
                    End("server-challenge-rejected");
                    break;

                case ChallengeState.Cancelled:
                    MonoSingleton<Kimura>.Instance.HandleChallengeCancel();
                    End("server-challenge-cancelled");
                    break;
            }
        }

        #region Challenge

        private void SendRequest()
        {
            SetText("server-sending-challenge");
            // The primary button becomes cancel, and close is shown with it. Both reach Cancel
            // through IsWaiting.
            SetBtnPrimaryText("server-sending-challenge-cancel");
            ToggleButtons(true, false);

            // The message carries the state Request, which is what the opponent receives. On
            // success only the text changes and m_State stays Requesting. On failure,
            // Kimura.Message is passed as the only format arg in place of the opponent's names.
            MonoSingleton<Kimura>.Instance.SendChallenge(CreateMessage(ChallengeState.Request),
                () => Answered(() => SetText("server-sent-challenge-waiting")),
                () => Answered(() => End("server-sent-challenge-fail", Kimura.Message)));
        }

        private void Accept()
        {
            // Hides every button, close included, so nothing can be pressed twice while the accept
            // is out.
            ToggleButtons(false, false);

            MonoSingleton<Kimura>.Instance.AcceptChallenge(CreateMessage(ChallengeState.Accept),
                () => Answered(() =>
                {
                    // Accepted makes IsWaiting true, so the primary button, shown again as cancel,
                    // and the close button both cancel while the match is polled.
                    m_State = ChallengeState.Accepted;
                    ForceText(Kimura.Message);
                    SetBtnPrimaryText("server-sending-challenge-cancel");
                    ToggleButtons(true, false);
                    PollMatch();
                }),
                () => Answered(() => EndWithMessage()),
                () => Answered(() => EndWithMessage()));
        }

        private void Decline()
        {
            ToggleButtons(false, false);

            // Every answer, successful or not, ends the dialog with the server's message, so
            // m_State becomes None and only close is left.
            MonoSingleton<Kimura>.Instance.RejectChallenge(CreateMessage(ChallengeState.Reject),
                () => Answered(() => EndWithMessage()),
                () => Answered(() => EndWithMessage()),
                () => Answered(() => EndWithMessage()));
        }

        /// <summary>
        /// Ours was accepted: join the match the opponent made.
        /// </summary>
        private void Join()
        {
            MonoSingleton<Kimura>.Instance.JoinChallenge(CreateMessage(ChallengeState.Join),
                () => Answered(() =>
                {
                    // Joining keeps IsWaiting true for as long as PollMatch runs.
                    m_State = ChallengeState.Joining;
                    ForceText(Kimura.Message);
                    PollMatch();
                }),
                () => Answered(() => EndWithMessage()));
        }

        /// <summary>
        /// Before the server has made the challenge there is nothing to cancel there.
        /// </summary>
        private void Cancel()
        {
            ToggleButtons(false, false);

            if (MonoSingleton<Kimura>.Instance.Challenge == null)
            {
                // Quit sets m_HasQuit before Close, so an answer to SendChallenge that is still on
                // its way is dropped by Answered.
                Quit();
                Close();
                return;
            }

            MonoSingleton<Kimura>.Instance.CancelChallenge(CreateMessage(ChallengeState.Cancelled),
                () => Answered(() =>
                {
                    // On success Kimura's challenge is cleared before the dialog ends. The third
                    // answer closes at once without a message, as when there was no challenge to
                    // cancel.
                    MonoSingleton<Kimura>.Instance.ClearChallenge();
                    EndWithMessage();
                }),
                () => Answered(() => EndWithMessage()),
                () => Answered(() =>
                {
                    Quit();
                    Close();
                }));
        }

        private void PollMatch()
        {
            MonoSingleton<Kimura>.Instance.PollMatch(fighter => Answered(() =>
            {
                // The fighter comes from the server's poll answer. The id and name come from
                // SetOpponent or SetChallenge.
                Singleton<CombatInfo>.Instance.Opponent = CombatInfo.CreatePvPFighter(m_OpponentId, m_OpponentName, fighter);
                Singleton<CombatInfo>.Instance.StartFriendGame();

                // This sets m_HasQuit directly and not through Quit, so Cleanup is not raised, yet
                // later answers are still ignored.
                m_HasQuit = true;
                FoundMatch();
            }),
            () => Answered(() => EndWithMessage()));
        }

        /// <summary>
        /// The message to the opponent, in the challenge's session once the server has made one.
        /// </summary>
        private ChallengeMessage CreateMessage(ChallengeState state)
        {
            // Example: for ours before the server has made it, Kimura's Challenge is null and
            // m_SessionId is empty, so the session sent is "". For an incoming challenge, the
            // message's SessionId is used until Kimura holds a challenge.
            string sessionId = MonoSingleton<Kimura>.Instance.Challenge != null ? MonoSingleton<Kimura>.Instance.Challenge.SessionId : m_SessionId;

            // The sender is the local user and fighter taken from GameState. The recipient is the
            // stored opponent and their fighter.
            return new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name,
                                        state, m_OpponentId, m_OpponentFighterId, sessionId ?? string.Empty);
        }

        /// <summary>
        /// Runs an answer from the server unless the dialog has gone or the challenge has ended.
        /// </summary>
        private void Answered(Action action)
        {
            // m_HasQuit is set both by Quit and by a found match, so after either one no server
            // answer changes the dialog.
            if (this != null && !m_HasQuit)
            {
                action();
            }
        }

        #endregion

        #region End

        private void EndWithMessage()
        {
            // A null key skips SetText in End, so the only text shown is Kimura.Message, set by
            // ForceText afterwards.
            End(null);
            ForceText(Kimura.Message);
        }

        /// <summary>
        /// Shows how the challenge ended, with only the close button left.
        /// </summary>
        private void End(string key, params object[] args)
        {
            m_State = ChallengeState.None;

            if (key != null)
            {
                // An empty args array falls back to the opponent's name and fighter name.
                // End("key", Kimura.Message) replaces both with the one server message.
                SetText(key, args.Length > 0 ? args : new object[] { m_OpponentName, m_OpponentFighterName });
            }

            // ToggleButtons(false, false) also hides close, which the next line shows again.
            // Swapping the two lines would leave no button at all.
            ToggleButtons(false, false);
            ToggleCloseButton(true);
            Quit();
        }

        private void Quit()
        {
            m_HasQuit = true;
            Cleanup();
        }

        private void ToggleButtons(bool primary, bool secondary)
        {
            TogglePrimaryButton(primary);
            ToggleSecondaryButton(secondary);
            // Close is shown whenever either other button is, so ToggleButtons(false, false) hides
            // everything while a server call is pending.
            ToggleCloseButton(primary || secondary);
        }

        #endregion

        #region Buttons

        public override void OnBtnPrimary(Interaction eventData)
        {
            // Request is set only by SetState for an incoming challenge that has not yet been
            // answered.
            if (m_State == ChallengeState.Request)
            {
                Accept();
            }
            else if (IsWaiting)
            {
                Cancel();
            }
            else
            {
                base.OnBtnPrimary(eventData);
            }
        }

        public override void OnBtnSecondary(Interaction eventData)
        {
            if (m_State == ChallengeState.Request)
            {
                Decline();
            }
            else
            {
                base.OnBtnSecondary(eventData);
            }
        }

        public override void OnBtnClose(Interaction eventData)
        {
            // Closing an incoming challenge declines it, and closing while waiting cancels. Only
            // in other states does the dialog simply close.
            if (m_State == ChallengeState.Request)
            {
                Decline();
            }
            else if (IsWaiting)
            {
                Cancel();
            }
            else
            {
                base.OnBtnClose(eventData);
            }
        }

        private bool IsWaiting
        {
            get
            {
                // Accept is left out, but its buttons are hidden, and Request is handled before
                // IsWaiting is checked.
                return m_State == ChallengeState.Requesting || m_State == ChallengeState.Accepted ||
                       m_State == ChallengeState.Joining;
            }
        }

        #endregion
    }
}
