/*
 * Shows the current sponsor's daily rewards as tiles, a progress bar across those tiles and a
 * rendered fighter wearing the final reward, and lets the player claim today's reward. Start
 * disables input until the reward tiles, the panel, the fighter's equipment and Start itself have
 * all reported loaded. m_OpenedAndLoadedTask then waits for both that and Begin before animating
 * the bar. Claiming opens a reward dialog, marks today's tile complete and swaps the claim button
 * for the close button. The HUD is hidden from Begin until Close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The <see cref="Dialog"/> responsible for rendering the <see cref="Sponsor"/> data,
    /// including collecting daily rewards.
    /// </summary>
    public class SponsorDialog : Dialog
    {
        private SponsorRewardPanel m_SponsorPanel;
        private AnimationEffect m_FxTitle;
        private ProgressBar m_ProgressBar;
        private RewardController m_Controller;
        private RawImage m_ImgRender;
        private Task m_OpenedAndLoadedTask;

        private Sponsor m_Sponsor;
        /// <summary>
        /// Zero-based index of today's reward, used to index both the sponsor's rewards and the
        /// panel's tiles.
        /// </summary>
        private int m_CurrentDay;

        /// <summary>
        /// Call on an instance of <see cref="Awake"/> within the class.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_SponsorPanel = m_RectRoot.FindComponent<SponsorRewardPanel>("Rewards/RewardPanel");
            m_ProgressBar = m_RectRoot.FindComponent<ProgressBar>("Rewards/ProgressBar");
            m_ImgRender = m_RectRoot.FindComponent<RawImage>("Final/ImgRender");

            m_FxTitle = m_RectRoot.FindComponent<AnimationEffect>("FxTitle");
            m_TxtTitle = m_RectRoot.FindComponent<Text>("TxtTitle");
            m_BtnPrimary = m_RectRoot.FindComponent<RectButton>("Buttons/BtnPrimary");
            m_BtnClose = m_RectRoot.FindComponent<RectButton>("Buttons/BtnContinue");
            
            // Spawned in Awake so that m_Controller exists before Start sets its equipment.
            SpawnFighter();
            // Completes after two increments, one from Start's loading task and one from Begin, in
            // either order.
            m_OpenedAndLoadedTask = new Task(2, () =>
            {
                // Animates over one second from the position set in Start to the unclaimed
                // position, e.g. on day 2 with a claim pending the bar moves from tile 1's centre
                // to tile 2's. Input is then re-enabled.
                UpdateProgressBar(false, 1f, () => { PrefabSingleton<ButtonManager>.Instance.ToggleInput(true); });
            });
        }

        /// <summary>
        /// Call on an instance of <see cref="Start"/> within the class.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            var state = GameState.User.Sponsors;
            PrefabSingleton<MusicMan>.Instance.Sponsor();
            
            var claimable = state.CanClaimToday();
            m_CurrentDay = state.CurrentDay;
            m_Sponsor = Singleton<Data>.Instance.Sponsors.GetSponsor(state.CurrentSponsorId);
            var rewards = m_Sponsor.Rewards;
            // The last reward is taken out of the list and shown on the fighter instead of as a
            // tile, so the tiles cover every day except the last.
            var last = rewards.Last();
            rewards.Remove(last);
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
            
            // Expects one increment per tile load plus one each from Populate's callback,
            // SetEquipment's callback and the end of Start, e.g. 6 tiles need 9 increments.
            var task = new Task(rewards.Count + 3, () =>
            {
                // When a claim is pending, input returns as soon as loading ends; otherwise it
                // waits for the bar animation's callback.
                if (claimable)
                {
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                }
                m_OpenedAndLoadedTask.Increment();
            });

            m_SponsorPanel.SetTileLoadedHandler(tile => task.Increment());
            m_SponsorPanel.Populate(rewards, TransitionDirection.None, task.Increment);

            var customise = new CustomiseState();
            customise.EquipDefaultShorts();
            customise.EquipItem(last.GetReward().GetBundle());
            m_Controller.SetEquipment(customise, task.Increment);

            m_TxtTitle.text = m_Sponsor.Name;
            // With the default time of 0, the bar jumps straight to its starting position.
            UpdateProgressBar(claimable);
            m_BtnPrimary.SetActive(claimable);
            m_BtnClose.SetActive(!claimable);
            // Start's own increment comes last, so the task cannot finish before all the loaders
            // above have been started.
            task.Increment();
        }

        public override void Begin()
        {
            base.Begin();
            MonoSingleton<SceneController>.Instance.ToggleHud(false);
            // The second of the two increments m_OpenedAndLoadedTask waits for.
            m_OpenedAndLoadedTask.Increment();
        }

        private void UpdateProgressBar(bool claimable, float time = 0, Action callback = null)
        {
            m_ProgressBar.IncreaseTo(GetBarProgress(claimable), time, 0f, callback);
        }

        private float GetBarProgress(bool claimable)
        {
            // A pending claim stops the bar at the previous day's tile: day 3 claimable gives tile
            // 2's centre x, and day 3 claimed gives tile 3's. Day 0 claimable gives 0, and any day
            // past the last tile fills the bar to Max.
            if (claimable && m_CurrentDay <= 0) return 0f;
            var day = m_CurrentDay + (claimable ? -1 : 0);
            if (day >= m_SponsorPanel.Tiles.Count) return m_ProgressBar.Max;
            var tile = m_SponsorPanel.Tiles[day];
            return tile.GetCentre().x;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            MonoSingleton<SceneController>.Instance.ToggleHud(true);
            base.Close();
        }

        /// <summary>
        /// On the btn primary.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public override void OnBtnPrimary(Interaction eventData)
        {
            // The zero-based current day indexes the sponsor's reward list directly.
            var reward = m_Sponsor.Rewards[m_CurrentDay];
            var dialog = CanvasSingleton<Dialogger>.Instance.Reward();
            dialog.SetTitle("reward-sponsors");
            dialog.Initialise(reward.GetReward());
            dialog.Closed += () => PrefabSingleton<MusicMan>.Instance.Sponsor();
            dialog.Opened += () =>
            {
                var tiles = m_SponsorPanel.Tiles;
                // Guarded because the final day has no tile; its reward is shown on the fighter
                // instead.
                if (m_CurrentDay < tiles.Count) tiles[m_CurrentDay].ToggleHighlighted(true);
                m_BtnPrimary.SetActive(false);
                m_BtnClose.SetActive(true);
            };
            // The claim is recorded at once, while the tile highlight and button swap wait until
            // the reward dialog opens.
            GameState.User.Sponsors.ClaimToday();
        }

        /// <summary>
        /// On the btn help.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnHelp(Interaction eventData)
        {
            Singleton<HelpshiftHandler>.Instance.ShowFaq(HelpshiftFaq.Sponsor);
        }

        /// <summary>
        /// On the title enter.
        /// </summary>
        public void OnTitleEnter()
        {
            m_FxTitle.Transition(TransitionType.Enter, TransitionDirection.Forward, null);
        }

        /// <summary>
        /// On the title exit.
        /// </summary>
        public void OnTitleExit()
        {
            m_FxTitle.Transition(TransitionType.Exit, TransitionDirection.Forward, null);
        }

        private void SpawnFighter()
        {
            // The renderer fills m_Controller through ref, and the character is destroyed when
            // this dialog closes.
            var character = CharacterRenderer.Create(CharacterType.RewardMan, m_ImgRender, ref m_Controller);
            Closed += () => CharacterRenderer.DestroyCharacter(character);
        }
    }
}
