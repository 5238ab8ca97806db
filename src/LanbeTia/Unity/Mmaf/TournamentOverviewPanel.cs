using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Shows the first tournament's prize tiers, status summary and countdown, and lets the player
	/// enter it.
	/// </summary>
	public class TournamentOverviewPanel : RankingsPanel
	{
		public event Action ShowLeaderboard = delegate { };
		public event Action LeaveTournament = delegate { };

		private List<TournamentRewardItem> m_Rewards;
		private RectButton m_BtnEnter;
		private Text m_TxtSummary;
		private Text m_TxtTitle;
		private bool m_IsCheckingMatch;

		protected override void Awake()
		{
			base.Awake();

			// Get references
			m_Rewards = m_Transform.FindComponents<TournamentRewardItem>("Rewards");
			m_BtnEnter = m_Transform.FindComponent<RectButton>("BtnEnter");
			m_TxtSummary = m_Transform.FindComponent<Text>("TxtSummary");
			m_TxtTitle = m_Transform.FindComponent<Text>("TxtTitle");
		}

		private void Update()
		{
			if (m_Tournaments.Count > 0)
			{
                // Init prised tournament
                Tournament tournament = m_Tournaments[0];
                TournamentStatus status = tournament.Status;

                // Toggle enter button
				m_BtnEnter.Toggle(status == TournamentStatus.Running);

				// Trigger future events
				string highestTime = string.Empty;

				// Get trigger time
				DateTime? trigger = tournament.GetActiveTime();

				// If the timer is running,
				if (trigger != null)
				{
					// Get highest time
					highestTime = trigger.Value.GetHighestValue();

					// If the current time is passed the timer,
					if (trigger.Value < Game.Time && !m_IsCheckingMatch)
					{
						// Start checking match
						m_IsCheckingMatch = true;

						// Refresh current tournament
						GetTournaments(() =>
						{
							// If still alive and waiting,
							if (this != null) { this.WaitFor(1f, () => { if (this != null) { m_IsCheckingMatch = false; } }); }

							// If the tournament no longer exists,
							if (m_Tournaments.Count == 0) { LeaveTournament.AttemptInvoke(); }

							// Otherwise, refresh panel
							else { RefreshPanel(); }
						});
					}
				}

				// Get reason
				string key = "rankings-tournament-timer-summary-" + status.ToString().ToLower();

				// Apply localised text summary for tournament status
				m_TxtSummary.LocaliseText(key, highestTime);
			}
		}

        public override void Show(TransitionDirection direction, Action callback)
        {
            base.Show(direction, callback);

            RefreshPanel();
        }

        private void RefreshPanel()
        {
            // Clear prised indices on currency list
            CurrencyListSprites.ClearIndices();

            // Init prised tournament
            Tournament tournament = m_Tournaments[0];
            // Walks the items from last to first so the last item shows 1st place: with 3 items,
            // i=2 maps to place 1 and i=0 to place 3.
            for (int i = m_Rewards.Count - 1; i >= 0; i--)
            {
                // Calc inverted index and get reward for that rank
                int invertedIndex = m_Rewards.Count - i;
                TournamentReward tReward = tournament.GetReward(invertedIndex);
                // Only the first currency prize of each tier is shown, and a tier with none is
                // left as it is; a place with no tier throws here.
                Prize prize = tReward.Prizes.Find(p => p.Reward.IsCurrency());
                if (prize != null) { m_Rewards[i].Initialise(prize.Reward, invertedIndex, true); }
            }

            // Set the tournament's name 
            m_TxtTitle.text = tournament.Name;
        }

		public void OnBtnEnter(Interaction eventData)
		{
			// Toggle buttons
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            // Init prised tournament
            Tournament tournament = m_Tournaments[0];

            // Join the tournament,
            MonoSingleton<Kimura>.Instance.JoinTournament(tournament, () =>
			{
				// Re-able buttons
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);

				// If it has been entered,
				if (GameState.User.Tournaments.HasEntered(tournament.Id))
				{
					// Analyse
					Singleton<MMAFAnalytics>.Instance.Tournament("joined", tournament.Name, tournament.Season);

					// Show tournament leaderboard,
					ShowLeaderboard.AttemptInvoke();
				}
			},

			() => { PrefabSingleton<ButtonManager>.Instance.ToggleInput(true); });
		}
	}
}
