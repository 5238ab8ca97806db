/*
 * Runs the daily variant of a minigame on top of MinigameHud. It takes its session from
 * DailyLeaderboardHud, spawns the game from MinigameManager in daily mode, and records the final
 * score in GameState and analytics. When leaving, it hands the session back and returns to the
 * leaderboard.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class DailyMinigameHud : MinigameHud
	{
		protected override bool HandleServerMessages { get { return false; } }
		protected override bool AllowToast { get { return false; } }
		protected override float EndDuration { get { return 0.5f; } }
		protected override float OutroDuration { get { return 0.5f; } }

		public override void BeginHud()
		{
			// Read before base.BeginHud so the session is in place when the base begins.
			m_Session = DailyLeaderboardHud.Session;
            m_ObjectiveDisplay.Toggle(false);
			base.BeginHud();
		}

		protected override void SetHighscore()
		{
			m_TxtHighScore.text = GameState.User.DailyMinigameScore.ToString("N0");
		}

		protected override void OnScreenBegun()
		{
			m_Minigame = CanvasSingleton<MinigameManager>.Instance.SpawnGame();
			// Handlers are attached before Initialise, so events raised while initialising reach
			// them.
			m_Minigame.MultiplierChanged += OnMultiplierChanged;
			m_Minigame.ScoreChanged += OnScoreChanged;
			m_Minigame.TextFeedback += m_Fx.PlayFx;
			m_Minigame.SetDaily(true);
			m_Minigame.Initialise(this, m_Session);
			base.OnScreenBegun();
		}
		protected override void ShowOutroDialog(System.Action callback) { callback.AttemptInvoke(); }
		protected override void LeaveMinigame(bool quit, bool clear)
		{
			base.LeaveMinigame(quit, quit);

            if (quit)
				Singleton<MMAFAnalytics>.Instance.DailyMinigame("failed", m_Session.Type);

            DailyLeaderboardHud.Session = m_Session;
            this.ToScreen<DailyLeaderboardHud>(false);
		}

		protected override void SetScore()
		{
            // A stored score of zero means no play has been recorded yet, so the play prize is
            // flagged; this check must come before SetDailyMinigamePoints overwrites that score.
            if(GameState.User.DailyMinigameScore == 0)
            {
                Singleton<MMAFAnalytics>.Instance.DailyMinigame(true);
                DailyLeaderboardHud.GetPlayPrize = true;
            }

			DailyLeaderboardHud.Score = m_Minigame.Score;
			GameState.User.SetDailyMinigamePoints(m_Minigame.Score);
			Singleton<MMAFAnalytics>.Instance.DailyMinigame("complete", m_Session.Type, m_Minigame.Score);
		}
	}
}
