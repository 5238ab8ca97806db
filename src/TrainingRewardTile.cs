/*
 * Reward node tile: after the base lock and arrow setup, it picks background sprites by reward
 * type, fills the reward panel, and shows a claimed marker for completed rewards.
 */
using UnityEngine;
using UnityEngine.UI;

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

    private Image m_ImgSummaryBg;

    private Image m_ImgRewardBg;

    protected override void Awake()
    {
        base.Awake();

        m_RewardPanel = GetComponentInChildren<RewardPanel>();

        var rewardPanel = m_RewardPanel.transform;
        m_ImgRewardBg = rewardPanel.FindComponent<Image>("ImgBg");
        m_ImgSummaryBg = rewardPanel.FindComponent<Image>("Summary/ImgBg");

        // The banner is the element that the base ToggleLocked hides while locked.
        m_DisabledOnLocked = m_Transform.FindRect("ImgBanner");
        m_RectClaimed = m_Transform.FindRect("Claimed");
    }

    protected override void PopulateWith(TrainingNode data)
    {
        base.PopulateWith(data);

        var reward = data as TrainingReward;
        if (reward != null)
        {
            var r = reward.Reward;
            if (r.Type == RewardType.DisciplineRank)
            {
                // Belt-rank rewards use the gradient of the belt they grant, taken from the
                // tuple's B item.
                var reward2 = r.GetReward<Tuple<Discipline, DisciplineBelt>>();
                m_ImgRewardBg.sprite = m_BeltGradients.GetImage(reward2.B);
                m_ImgSummaryBg.sprite = m_BeltSummaryBg;
            }
            else
            {
                m_ImgSummaryBg.sprite = m_RewardBg;
                m_ImgRewardBg.sprite = m_RewardBg;
            }

            // Input stays off until the reward panel's Initialise callback runs, so each
            // repopulation briefly blocks input.
            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

            m_RewardPanel.Initialise(reward.Reward, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
        }

        m_RectClaimed.SetActive(data.IsComplete());

        // A claimed reward also hides the banner, even when it is unlocked.
        if (m_RectClaimed.gameObject.activeSelf)
        {
            m_DisabledOnLocked.SetActive(false);
        }
    }
}
