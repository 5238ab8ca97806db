/*
 * Shows the user's leaderboard rank, points, league and win streak, with buttons that post a score
 * of plus or minus 120. When the current match counts for the leaderboard, it also shows both
 * fighters' points, the result, turns, health and predicted point changes.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf.Debugging
{
    public class DebugLeaderboard : DebugWindow
    {
        public override string Title
        {
            get { return "Leaderboard"; }
        }

        protected override void DrawWindow()
        {
            if (GameState.User != null)
            {
                LeaderboardState state = GameState.User.Leaderboard;
                DrawInt("Rank", state.Rank);
                DrawInt("Points", state.Points);
                DrawString("League", state.LeagueId);
                DrawInt("Win Streak", state.WinStreak);

                GUILayout.Space(8.0f);

                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Add Points"))
                {
                    MonoSingleton<Kimura>.Instance.PostLeaderboardScore(120);
                }
                if (GUILayout.Button("Remove Points"))
                {
                    MonoSingleton<Kimura>.Instance.PostLeaderboardScore(-120);
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(16.0f);

                Match match = Singleton<CombatInfo>.Instance.Match;

                if (match != null && match.IsLeaderboardLegal())
                {
                    if (IsValid(match.Player))
                    {
                        DrawLeaderboardPoints(match.Player, "Player");
                    }
                    if (IsValid(match.Opponent))
                    {
                        DrawLeaderboardPoints(match.Opponent, "Opponent");
                    }

                    // True only when the match result names the player as the winner.
                    DrawString("Did you win? ", (match.Result.Winner == match.Player).ToString());

                    DrawInt("Player's Win Streak", state.WinStreak);
                    // Reads the opponent's ranking only when it passes the IsValid checks used just above.
                    if (IsValid(match.Opponent))
                    {
                        DrawInt("Opponent's Win Streak", match.Opponent.Profile.User.Leaderboard.WinStreak);
                    }
                    // Rounds after the first count 8 turns each, capped at 10 rounds, plus the
                    // current turn count; with 3 rounds and TurnCount 5 this is 2 × 8 + 5 = 21.
                    DrawInt("Turns", Mathf.Clamp(match.Rounds.Count - 1, 0, 10) * 8 + match.TurnCount);
                    DrawInt("Player's Health",  match.Player.Health);
                    DrawInt("Opponent's Health",match.Opponent.Health);

                    // Predictions are asked for only once there is a winner; A is shown as the win
                    // value and B as the loss value.
                    if (match.Result.Winner != null)
                    {
                        Tuple<int, int> data = RewardFormula.GetLeaderboardPoints(match, false);
                        DrawInt("Predicted Win", data.A);
                        DrawInt("Predicted Loss", data.B);
                    }
                }
            }
        }

        private void DrawLeaderboardPoints(Fighter fighter, string label)
        {
            // Same chain check as IsValid, minus the fighter null check that callers have already
            // made.
            if (fighter.Profile != null && fighter.Profile.User != null && fighter.Profile.User.Leaderboard != null)
            {
                DrawInt(label + "'s Points", fighter.Profile.User.Leaderboard.Points);
            }
        }

        /// <summary>
        /// A fighter is valid only when it and its Profile, User and Leaderboard are all non-null,
        /// since the readouts reach through that chain.
        /// </summary>
        private static bool IsValid(Fighter fighter)
        {
            return fighter != null && fighter.Profile != null && fighter.Profile.User != null && fighter.Profile.User.Leaderboard != null;
        }

        private void DrawInt(string label, int value)
        {
            DrawString(label, value.ToString("N0"));
        }

        private void DrawString(string label, string str)
        {
            GUILayout.Label(label + ": " + str);
        }
    }
}
