/*
 * Computes fight earnings, fight and session experience, and leaderboard point changes. Fight
 * rewards read the current match from CombatInfo and pass both fighters' levels to
 * AverageLevelFormula. Session experience scales with the fighter's level through
 * PowerLevelFormula. Leaderboard points combine fixed constants, win streaks, turn count, winner
 * health and the gap in points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanbeTia.Unity.Mmaf
{
	public static class RewardFormula
	{
		#region Constants

		const int WinPoints = 100;

		const int LossPoints = -80;

		const int QuitPoints = -80;

		const int PointPerHealth = 1;

		const int PointPerTurn = 1;

		const int WinStreakPoints = 5;

		const int PlaceDifference = 100;

		const int WinStreakMin = 2;

		const int WinStreakMax = 5;

		const float FavourBonus = 0.10f;

		const float HealthMultiplier = 0.5f;

		#endregion

		#region Variables

		public static int PendingScore;
		public static int OldScore = 0;

		#endregion

		#region Methods

		/// <summary>
		/// Example with player level 10 and opponent level 20. The average is 15, the multiplier is
		/// 15×0.0802+1 = 2.203, the increment is 150, and the seed is 2.203×150+240 = 570.45. With
		/// the 0.5 split, each half is 285.225 before rounding to tens.
		/// </summary>
		public static int FightEarnings()
		{
			var formula = new AverageLevelFormula(240, 10, 0.0802f, HealthMultiplier, 30);
			return GetAverageLevelFightReward(formula);
		}

		/// <summary>
		/// Online and offline experience use identical parameters.
		/// </summary>
		public static int OnlineFightExp()
		{
			var formula = new AverageLevelFormula(120, 15, FavourBonus, HealthMultiplier, 50);
			return GetAverageLevelFightReward(formula);
		}

		public static int OfflineFightExp()
		{
			var formula = new AverageLevelFormula(120, 15, FavourBonus, HealthMultiplier, 50);
			return GetAverageLevelFightReward(formula);
		}

		/// <summary>
		/// The two experience amounts are summed and scaled by the fighter's level to the power
		/// 1.1. For example, 50 + 50 at level 10 gives 100 × 12.59 ≈ 1259 before rounding.
		/// </summary>
		public static int PlayerSessionExp(int sessionExp, int beltExp)
		{
			return new PowerLevelFormula(beltExp, sessionExp, 1.1f, 1f).GetValue(GameState.Fighter.State.Level);
		}

		#endregion

		#region Private Methods

		private static int GetAverageLevelFightReward(AverageLevelFormula formula)
		{
			Match match = Singleton<CombatInfo>.Instance.Match;

			int player = match.Player.Profile.State.Level;
			int opponent = match.Opponent.Profile.State.Level;
			bool won = match.Result.Winner == match.Player;

			return formula.GetValue(won, player, opponent);
		}

		/// <summary>
		/// Returns (points for the winner, points for the loser), or null when the match has no
		/// winner. Example: the player wins with a streak of 3 (15) against a streak of 1 (0), at
		/// turn 3 of round two (8 + 3 = 11), with 45 health left (23), against an opponent holding
		/// 50 more points (5). The winner gets 154 and the loser −85, each times its Config
		/// multiplier.
		/// </summary>
		public static Tuple<int, int> GetLeaderboardPoints(Match match, bool quit)
		{
			Fighter winner = match.Result.Winner;

			if (winner != null)
			{
				//respective user stats
				LeaderboardState playerUserStats = match.Player.Profile.User.Leaderboard;
				LeaderboardState aiUserStats = match.Opponent.Profile.User.Leaderboard;

				//check if player is the winner
				bool playerIsWinner = winner == match.Player;

				//set the points from quiting
				int quitPoints = quit ? QuitPoints : 0;

				int playerWinStreak = Mathf.Clamp(playerUserStats.WinStreak, 0, WinStreakMax);
				int aiWinStreak = Mathf.Clamp(aiUserStats.WinStreak, 0, WinStreakMax);

				//point correction for streak
				int greaterWinStreak = playerWinStreak >= WinStreakMin ? playerWinStreak : 0;
				int enemyWinStreak = aiWinStreak >= WinStreakMin ? aiWinStreak : 0;
				int winStreakBonus = (playerIsWinner ? greaterWinStreak : enemyWinStreak) * WinStreakPoints; //0-25
				int lessWinStreakBonus = (playerIsWinner ? enemyWinStreak : greaterWinStreak) * WinStreakPoints; //0-25

				int turns = ((match.Rounds.Count - 1) * 8 + match.TurnCount) * PointPerTurn; //turns
				int health = Mathf.CeilToInt(winner.Health * PointPerHealth * HealthMultiplier); //health

				//health and stats difference
				int pointDifference;
				if (playerIsWinner)
					pointDifference = aiUserStats.Points - playerUserStats.Points;
				else
					pointDifference = playerUserStats.Points - aiUserStats.Points;

				// Only an upset earns favour, meaning the loser held more points. The gap is
				// capped at 100, giving 0 to 10 points that are added to the win and taken from
				// the loss.
				int favourBonus = Mathf.CeilToInt(MathsExtensions.Clamp(pointDifference, 0, PlaceDifference) * FavourBonus);

				double winPoints = (WinPoints + winStreakBonus + lessWinStreakBonus + turns + health + favourBonus) * Config.WinMultiplier;
				double lossPoints = (LossPoints - favourBonus + quitPoints) * Config.LossMultiplier;

				//return the result
				return Tuple.Create((int)winPoints, (int)lossPoints);
			}
			return null;
		}

		#endregion

		#region Nested Classes

		private class AverageLevelFormula
		{
			private readonly float m_LossMultiplier;
			private readonly float m_Multiplier;
			private readonly int m_Increment;
			private readonly int m_MaxLevel;
			private readonly int m_Base;

			public AverageLevelFormula(int baseVal, int increment, float multiplier, float lossMultiplier, int maxLevel)
			{
				m_LossMultiplier = lossMultiplier;
				m_Multiplier = multiplier;
				m_Increment = increment;
				m_MaxLevel = maxLevel;
				m_Base = baseVal;
			}

			/// <summary>
			/// Levels are clamped to 0..maxLevel and averaged. A win returns both halves of the
			/// seed, and a loss returns only the loss half, which MathsExtensions.Max keeps at no
			/// less than 10.
			/// </summary>
			public int GetValue(bool won, params int[] levels)
			{
				List<int> safeLevels = levels.ToList().Extract((l) => { return MathsExtensions.Clamp(l, 0, m_MaxLevel); });
				float average = (float)safeLevels.Sum() / safeLevels.Count;

				//Formula
				float expMult = average * m_Multiplier + 1f;
				float expIncrement = average * m_Increment;
				float seedAmt = expMult * expIncrement + m_Base;

				//Won/lost exp
				int wonExp = (int)(seedAmt * (1 - m_LossMultiplier)).RoundToNearest(10f);
				int lostExp = (int)MathsExtensions.Max((seedAmt * m_LossMultiplier).RoundToNearest(10f), 10f);

				return lostExp + (won ? wonExp : 0);
			}
		}

		private class PowerLevelFormula
		{
			private readonly float m_Rounded;
			private readonly float m_Power;
			private readonly int m_BaseVal;
			private readonly int m_Increment;

			public PowerLevelFormula(int baseVal, int increment, float power, float rounded)
			{
				m_Power = power;
				m_Rounded = rounded;
				m_BaseVal = baseVal;
				m_Increment = increment;
			}

			/// <summary>
			/// Base and increment are simply summed, so their order does not matter.
			/// </summary>
			public int GetValue(int playerLevel)
			{
				int seedVal = m_BaseVal + m_Increment;
				float pow = Mathf.Pow(playerLevel, m_Power);
				return (int)(seedVal * pow).RoundToNearest(m_Rounded);
			}
		}

		#endregion
	}
}
