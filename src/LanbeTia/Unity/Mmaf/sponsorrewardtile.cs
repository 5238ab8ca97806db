using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The <see cref="Tile{SponsorReward}"/> responsible for rendering the <see cref="SponsorReward"/> data.
    /// </summary>
    public class SponsorRewardTile : Tile<SponsorReward>
    {
        private RewardPanel m_RewardPanel;
        private Image m_ImgComplete;
        private Text m_TxtDay;

        private LoadedSponsorTileHandler m_OnLoaded;

        /// <summary>
        /// Awakens this instance.
        /// </summary>
        protected override void Awaken()
        {
            base.Awaken();
            m_RewardPanel = m_Transform.FindComponent<RewardPanel>("RewardPanel");
            m_ImgComplete = m_Transform.FindComponent<Image>("Divider/ImgIcon");
            m_TxtDay = m_Transform.FindComponent<Text>("Day/Txt");
        }

        /// <summary>
        /// Populates the with.
        /// </summary>
        /// <param name="data">Data.</param>
        protected override void PopulateWith(SponsorReward data)
        {
            // The loaded callback fires once the reward panel has finished loading; the dialog
            // counts these toward its ready task.
            m_RewardPanel.Initialise(data.GetReward(), OnRewardLoaded);
            // Days are stored from zero but shown from one.
            m_TxtDay.LocaliseText("dialog-sponsors-day", (data.Day + 1).ToString("N0"));

            var state = GameState.User.Sponsors;
            var claimed = state.HasClaimedToday();
            var historical = data.Day < state.CurrentDay;
            var current = data.Day == state.CurrentDay;
            // Past and current days are enabled; future days are not.
            ToggleButton(historical || current);
            // Today counts as complete only once it has been claimed.
            ToggleHighlighted(historical || (current && claimed));
        }

        /// <summary>
        /// Sets the on loaded.
        /// </summary>
        /// <param name="onLoaded">On loaded.</param>
        public void SetOnLoaded(LoadedSponsorTileHandler onLoaded)
        {
            m_OnLoaded = onLoaded;
        }

        /// <summary>
        /// Toggles the highlighted.
        /// </summary>
        /// <param name="state">If set to <c>true</c> state.</param>
        public override void ToggleHighlighted(bool state)
        {
            base.ToggleHighlighted(state);
            m_ImgComplete.SetActive(state);
        }

        private void OnRewardLoaded()
        {
            // This throws if no handler was set before the reward finished loading.
            m_OnLoaded(this);
        }
    }
}
