/*
 * Holds one leaderboard accolade: its type, whether it was earned, and an optional number for its
 * localised summary. Instances are made only through the three static factories, each applying its
 * own rule for Earned.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class LeaderboardAccolade
    {
        public LeaderboardAccoladeType Type { get; private set; }
        public bool Earned { get; private set; }

        /// <summary>
        /// Only Streak sets this. Favour and Health leave it at 0, and GetSummary still passes it
        /// to the localiser.
        /// </summary>
        int m_Value;

        LeaderboardAccolade(LeaderboardAccoladeType type, bool earned, int value) : this(type, earned)
        {
            m_Value = value;
        }

        LeaderboardAccolade(LeaderboardAccoladeType type, bool earned)
        {
            Earned = earned;
            Type = type;
        }
        public string GetSummary()
        {
            return Type.ToLocalisedString(m_Value);
        }

        public static LeaderboardAccolade Streak(int streak)
        {
            // Earned for any positive streak; a streak of 3 is earned and shows 3 in the summary,
            // while 0 is not earned.
            return new LeaderboardAccolade(LeaderboardAccoladeType.Streak, streak > 0, streak);
        }

        public static LeaderboardAccolade Favour(int playerPoints, int opponentPoints)
        {
            // Earned only when the player has fewer points than the opponent; 3 against 5 earns
            // it, and equal points do not.
            bool earned = playerPoints < opponentPoints;
            return new LeaderboardAccolade(LeaderboardAccoladeType.Favour, earned);
        }

        public static LeaderboardAccolade Health(int playerHealth, int opponentHealth)
        {
            // Earned when the player's health leads by at least 20: 70 against 50 gives 20 and
            // earns it, 69 against 50 does not.
            bool earned = playerHealth - opponentHealth >= 20;
            return new LeaderboardAccolade(LeaderboardAccoladeType.Health, earned);
        }
    }
}
