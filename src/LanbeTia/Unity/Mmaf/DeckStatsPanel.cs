using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Panel to represent the stats of a winning and losing deck.
    /// </summary>
    public class DeckStatsPanel : HudPanel
    {
        /// <summary>
        /// Event dispatched when the back button is pressed.
        /// </summary>
        public event System.Action GoBack = delegate { };

        /// <summary>
        /// The deck representations.
        /// </summary>
        private DeckChart m_StandingRadarChart;
        private DeckChart m_GroundRadarChart;
        private DeckChart m_StaminaValueChart;
        private DeckChart m_SecondaryChart;

        /// <summary>
        /// The deck summary.
        /// </summary>
        private DeckSummary m_DeckSummary;

        /// <summary>
        /// The deck to visualise.
        /// </summary>
        private Deck m_Deck;

        /// <summary>
        /// <see cref="MonoBehaviour"/> awake callback.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_StandingRadarChart = m_Transform.FindComponent<DeckChart>("StandingRadar");
            m_GroundRadarChart = m_Transform.FindComponent<DeckChart>("GroundRadar");
            m_StaminaValueChart = m_Transform.FindComponent<DeckChart>("StaminaValue");
            m_SecondaryChart = m_Transform.FindComponent<DeckChart>("Secondaries");

            m_DeckSummary = GetComponentInChildren<DeckSummary>();
        }

        /// <summary>
        /// Initialise the panel.
        /// </summary>
        public void Initialise(Deck deck)
        {
            m_Deck = deck;
        }

        /// <summary>
        /// <see cref="HudPanel"/> show callback.
        /// </summary>
        public override void Show(TransitionDirection direction, System.Action callback)
        {
            // The base show runs first, then the charts are rebuilt from the deck on every show,
            // so Initialise must have been called beforehand.
            base.Show(direction, callback);

            // A fresh breakdown is made each time, so changes to the deck since the last show are
            // picked up.
            var deck = new DeckBreakdown(m_Deck);
            // Standing and ground radars receive collapsed breakdowns, while the other two charts
            // take the breakdown's values directly.
            m_StandingRadarChart.Initialise(deck.GetCollapsedStanding());
            m_GroundRadarChart.Initialise(deck.GetCollapsedGround());
            m_StaminaValueChart.Initialise(deck.StaminaValues);
            m_SecondaryChart.Initialise(deck.Secondaries);

            // The summary uses the deck's own name, count and fullness rather than the breakdown.
            m_DeckSummary.Refresh(m_Deck.Name, m_Deck.Count, m_Deck.IsFull);
        }

        #region Callback Handlers

        /// <summary>
        /// Raised when the close button is pressed.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnClose(Interaction eventData)
        {
            GoBack.AttemptInvoke();
        }

        public void OnBtnHelp(Interaction eventData)
        {
            Singleton<HelpshiftHandler>.Instance.ShowFaq(HelpshiftFaq.DeckStats);
        }

        #endregion
    }
}
