/*
 * Node tile for a reward. After the shared arrow and lock setup, it picks the reward background,
 * fills a RewardPanel and marks the tile claimed, and the banner is the part that lock state
 * hides.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingRewardTile : TrainingNodeTile
    {
        [SerializeField]
        private BeltSprites m_BeltGradients;
        [SerializeField]
        private Sprite m_BeltSummaryBg;
        [SerializeField]
        private Sprite m_RewardBg;

        private RectTransform m_RectClaimed;
        private RewardPanel m_RewardPanel;
        private Image m_ImgRewardBg;

        protected override void Awaken()
        {
            base.Awaken();
            m_RewardPanel = GetComponentInChildren<RewardPanel>();

            var rewardRoot = m_RewardPanel.transform;
            m_ImgRewardBg = rewardRoot.FindComponent<Image>("ImgBg");

            m_DisabledOnLocked = m_Transform.FindRect("ImgBanner");
            m_RectClaimed = m_Transform.FindRect("Claimed");
        }

        protected override void PopulateWith(TrainingNode data)
        {
            base.PopulateWith(data);

            var typedData = data as TrainingReward;
            if (typedData != null)
            {
                var reward = typedData.Reward;
                if (reward.Type == RewardType.DisciplineRank)
                {
                    // Rank rewards use the gradient for the belt given by the reward's
                    // GetBelt().B, and all other rewards share one background.
                    m_ImgRewardBg.sprite = m_BeltGradients.GetImage(reward.GetBelt().B);
                }
                else
                {
                    m_ImgRewardBg.sprite = m_RewardBg;
                }
                // OnLoaded is handed to the panel, so the tile reports loaded when the panel calls
                // it, not here. A node that is not a TrainingReward never reports.
                m_RewardPanel.Initialise(typedData.Reward, OnLoaded);
            }

            m_RectClaimed.SetActive(data.IsComplete());
            // A claimed reward hides the banner even when unlocked, overriding what ToggleLocked
            // set in base.PopulateWith.
            if (m_RectClaimed.gameObject.activeSelf)
            {
                m_DisabledOnLocked.SetActive(false);
            }
        }
    }

}
