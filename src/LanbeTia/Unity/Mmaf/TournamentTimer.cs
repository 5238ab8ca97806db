using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Shows a tournament's status title and its countdown, rebuilding itself when the countdown
	/// ends.
	/// </summary>
	public class TournamentTimer : MonoBehaviour
	{
		private Text m_TxtTimerTitle;
		private Text m_TxtTimer;
		private Timer m_Timer;
        private Tournament m_Tournament;

		private void Awake()
		{
			// Get references
			m_TxtTimerTitle = transform.FindComponent<Text>("TxtTitle");
			m_TxtTimer = transform.FindComponent<Text>("TxtTime");
		}

        /// <summary>
        /// Only rebuilds when already initialised, so the countdown picks up again after the object
        /// was disabled.
        /// </summary>
        private void OnEnable()
        {
            // Double check own timer has been set and init for prised tournament
            if (m_Timer != null && m_Tournament != null)
            {
                // Recall initialise
                Initialise(m_Tournament);
            }
        }

		private void Update()
		{
			// If the timer exists,
			if (m_Timer != null)
			{
				// Update
				m_Timer.Update(Time.deltaTime);

				// Init time remaining
				System.TimeSpan timeRemaining = m_Tournament.GetActiveTime().Value - Game.Time;

				// Apply text
                if (timeRemaining.TotalDays > 1.0)
                {
                    // Display tournament time remaining in days
                    m_TxtTimer.LocaliseText("timer-highest-days", timeRemaining.Days+1);
                }
				else
                {
                    string timeDisplay = StringExtensions.ToString(timeRemaining, "hh:mm:ss");

                    // If tournament has past
                    if (m_Tournament.GetActiveTime().Value <= Game.Time)
                    {
                        // Display empty timer
                        timeDisplay = "00:00:00";
                    }

                    m_TxtTimer.text = timeDisplay;
                }
			}

			// Otherwise, hide it
			m_TxtTimer.SetActive(m_Timer != null);
		}

		public void Initialise(Tournament tournament)
		{
			// Get reason
			string reason = tournament.Status.ToString().ToLower();

			// Toggle title
			m_TxtTimerTitle.LocaliseText("rankings-tournament-timer-title-" + reason);

			// Recreate timer
			RecreateTimer(tournament);

			// Store prised tournament
			m_Tournament = tournament;
		}

		private void RecreateTimer(Tournament tournament)
		{
			// Create timer
			m_Timer = tournament.CreateCountdownTimer(OnTimerComplete);

			// Toggle timer ON
			if (m_Timer != null) { m_Timer.Toggle(true); }
		}

		/// <summary>
		/// Rebuilds from the stored tournament, so a status change picks up a new title and
		/// countdown.
		/// </summary>
		private void OnTimerComplete()
		{
			// Refresh timer
			Initialise(m_Tournament);
		}
	}
}
