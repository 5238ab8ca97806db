/*
 * Base for training screens that adds fight, deck and shop navigation buttons whose visibility is
 * recomputed each time the screen begins. The buttons are found by child name in Awake, and
 * BeginHud refreshes them after the base begin, so an override of BeginHud must call the base to
 * keep the buttons current. Each button opens its screen through ToScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public abstract class TrainingHud : HudController
    {
        [SerializeField] UiEffect m_FxFight;

        RectButton m_BtnFight;
        RectButton m_BtnDeck;
        RectButton m_BtnShop;

        protected override void Awake()
        {
            base.Awake();

            // Find components.
            m_BtnFight = m_Transform.FindComponent<RectButton>("BtnFight");
            m_BtnDeck = m_Transform.FindComponent<RectButton>("BtnDeck");
            m_BtnShop = m_Transform.FindComponent<RectButton>("BtnShop");
        }

        public override void BeginHud()
        {
            base.BeginHud();
            RefreshNavButtons();
        }

        protected void RefreshNavButtons()
        {
            // Collect data for state checks.
            List<FighterProfile> fighters = GameState.User.Fighters;
            // The ranks of every discipline are gathered into one flat list, so the reward nodes
            // below cover all disciplines.
            List<TrainingRank> ranks = Data.Instance.Training
                .Disciplines
                .Extract(d => d.Ranks)
                .Flatten();

            // Collect all reward nodes across all ranks, regardless of completion.
            List<TrainingReward> nodes = ranks
                .Extract(b => b.GetRewardNodes())
                .Flatten();

            // Collect reward nodes that are finished.
            List<TrainingReward> completed = nodes.FindAll(r => fighters.Exists(f => r.IsComplete(f)));
            // A reward counts as finished if any of the user's fighters has completed it, not only
            // the current one.
            List<TrainingReward> moves = completed.FindAll(r => r.Reward.Type == RewardType.Move);

            // Check if the user has done at least one fight for combat or cards display.
            bool tutorialCompleted = TutorialManager.Instance.IsComplete();
            bool passedSessionSelect = GameState.User.Tutorial.HasOnboardingTriggered(TutorialArea.SessionSelect);
            // Fights are summed across all fighters, so a single fight by any fighter is enough.
            bool hasPreviouslyFought = fighters.Sum(f => f.State.TotalFights) > 0;

            // Apply to nav buttons.
            m_BtnDeck.SetActive(moves.Count > 0 && tutorialCompleted);
            m_BtnFight.SetActive((passedSessionSelect || hasPreviouslyFought) && tutorialCompleted);
            m_BtnShop.SetActive(tutorialCompleted);
        }

        public void OnBtnFight(Interaction eventData)
        {
            ToScreen<CombatSelectHud>();
        }

        public void OnBtnDeck(Interaction eventData)
        {
            ToScreen<DeckHud>();
        }

        public void OnBtnShop(Interaction eventData)
        {
            ToScreen<ShopHud>();
        }
    }
}
