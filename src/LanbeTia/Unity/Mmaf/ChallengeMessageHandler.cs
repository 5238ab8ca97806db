/*
 * Holds the current challenge's message, session id, state and index, and persists the session id
 * to PlayerPrefs under "MatchId". The arena type is derived from the session id's last character,
 * or picked by Utilities.GetRandom when no session is set.
 */
using System;
using UnityEngine;
namespace LanbeTia.Unity.Mmaf
{
    public class ChallengeMessageHandler
    {
        public ChallengeMessage Message { get; private set; }

        public string SessionId { get; private set; }

        public ChallengeState CurrentState { get; private set; }

        public int Index { get; private set; }

        public void SetMessage(ChallengeMessage message)
        {
            this.Message = message;
        }

        public void SetSession(string id)
        {
            this.SessionId = id;
            PlayerPrefs.SetString("MatchId", SessionId);
            // Writes the stored preferences to disk right away, so the id is kept even if the app
            // quits before Unity saves on its own.
            PlayerPrefs.Save();
        }

        public void SetState(ChallengeState state)
        {
            this.CurrentState = state;
        }

        public void SetIndex(int index)
        {
            this.Index = index;
        }

        /// <summary>
        /// Determines arena type according to existing challenge
        /// or random if there is none
        /// </summary>
        public ArenaType GetArenaType()
        {
            if (!string.IsNullOrEmpty(SessionId))
            {
                int count = Utilities.GetCount<ArenaType>();
                // Reads the last character as a hex digit (0–15); a character that is not hex
                // makes int.Parse throw a FormatException.
                int result = int.Parse(SessionId[SessionId.Length - 1].ToString(), System.Globalization.NumberStyles.HexNumber);
                // For example, with count 4 and a last character of 'a': 10 % 4 = 2, which is then
                // passed through Clamp with bounds 1 and count.
                result = MathsExtensions.Clamp(result % count, 1, count);
                return (ArenaType)result;
            }

            return Utilities.GetRandom<ArenaType>(new[] { default(ArenaType) });
        }
    }
}
