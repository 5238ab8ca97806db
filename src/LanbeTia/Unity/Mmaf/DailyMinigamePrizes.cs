/*
 * Reads minigame leaderboard data from JSON and shows it as rows in a list. MinigamePrize holds a
 * rank and its prize list, and MinigameRankInfo holds one leaderboard entry, flagged when its user
 * id matches the current user's. MinigameRankItem is a row that switches on either its "Standard"
 * panel or an optional "Selected" panel, and hands the entry and reward to that panel to fill in.
 * Callers stack rows by calling SetPosition on each in turn and passing the returned y on to the
 * next row.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;
    using LanbeTia.Unity.Json;
    using UnityEngine;
    using UnityEngine.UI;

    public class MinigamePrize : IDeserialisable
    {
        /// <summary>
        /// Only assigned when the JSON holds a "list" nested inside a "data" object.
        /// </summary>
        private List<Prize> m_Prizes;

        public List<Prize> Prizes { get { return m_Prizes.Clone(); } }
        public int Rank { get; private set; }

        public void Deserialise(JsonObject json)
        {
            json.Try("rank", obj => Rank = obj.Int);
            json.Try("data", data =>
            {
                // The prize list sits under data.list, not at the top level of the entry.
                data.Try("list", obj => m_Prizes = obj.ToList<Prize>());
            });
        }
    }


    public class MinigameRankInfo
    {
        public string Id { get; private set; }
        public int Rank { get; private set; }
        public int Points { get; private set; }
        public string Username { get; private set; }
        public bool IsPlayer { get; private set; }

        /// <summary>
        /// Reads each key with the indexer instead of Try, so all four keys are expected in every
        /// entry.
        /// </summary>
        public void Deserailise(JsonObject json)
        {
            Id = json["userId"].String;
            Rank = json["rank"].Int;
            Points = json["points"].Int;
            Username = json["username"].String;
            // This flag is what MinigameRankItem uses to choose the highlighted panel for the
            // current user's row.
            IsPlayer = Id == GameState.User.Id;
        }
    }


    public class MinigameRankItem : MonoBehaviour
    {
        private MinigameRankPanel m_Standard;
        private MinigameRankPanel m_Selected;
        /// <summary>
        /// Holds whichever panel Initialise switched on, and SetPosition reads its Height, so
        /// Initialise must run before SetPosition on an active row.
        /// </summary>
        private MinigameRankPanel m_Current;
        private RectTransform m_Rect;
        /// <summary>
        /// Mirrors the last Toggle call, and SetPosition uses it so hidden rows take up no vertical
        /// space.
        /// </summary>
        private bool m_IsActive;

        private void Awake()
        {
            m_Rect = transform.GetRect();
            m_Standard = m_Rect.FindComponent<MinigameRankPanel>("Standard");
            m_Selected = m_Rect.FindComponent<MinigameRankPanel>("Selected");
        }

        public void Initialise(MinigameRankInfo info, Reward reward)
        {
            m_Standard.SetActive(false);
            // The "Selected" child is optional, so it may be null here.
            if (m_Selected != null) { m_Selected.SetActive(false); }

            // For example, the current user's row with a "Selected" child uses that panel, but
            // falls back to "Standard" when the child is missing. Every other row uses "Standard".
            m_Current = (info.IsPlayer && m_Selected != null) ? m_Selected : m_Standard;
            m_Current.SetActive(true);
            m_Current.Initialise(info, reward);

            Toggle(true);
        }

        public void Toggle(bool state)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // late calls on a destroyed row do nothing.
            if (this == null) { return; }

            m_IsActive = state;
            if (m_Rect != null) { m_Rect.SetActive(state); }
        }

        /// <summary>
        /// Places the row at yPos and returns the y for the next row. For example, an active row
        /// with Height 80 at yPos 0 returns -80, while an inactive row returns 0 unchanged.
        /// </summary>
        public float SetPosition(float yPos)
        {
            if (m_IsActive)
            {
                m_Rect.SetAnchorPos(null, yPos);
                return yPos - m_Current.Height;
            }
            return yPos;
        }
    }


    public class MinigameRankPanel : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_HardIcon;
        [SerializeField]
        private Sprite m_SoftIcon;

        private RectTransform m_RectReward;
        private Image m_ImgReward;
        private Text m_TxtReward;
        private Text m_TxtPoints;
        private Text m_TxtRank;
        private Text m_TxtName;

        /// <summary>
        /// Only Hard and Soft rewards have an icon, so only they are shown.
        /// </summary>
        private static readonly List<RewardType> DisplayableTypes = new List<RewardType> { RewardType.Hard, RewardType.Soft };

        public float Height { get; private set; }

        private void Awake()
        {
            m_RectReward = transform.FindRect("Reward");
            m_ImgReward = m_RectReward.FindComponent<Image>("ImgIcon");
            m_TxtReward = m_RectReward.FindComponent<Text>("Txt");
            m_TxtPoints = transform.FindComponent<Text>("TxtPoints");
            m_TxtRank = transform.FindComponent<Text>("TxtRank");
            m_TxtName = transform.FindComponent<Text>("TxtUsername");

            // Read once in Awake, so later changes to the rect's size are not seen by SetPosition.
            Height = transform.GetRect().rect.height;
        }

        public void Initialise(MinigameRankInfo info, Reward reward)
        {
            // The rank text is optional in the prefab.
            if (m_TxtRank != null)
            {
                // "N0" adds group separators, so rank 42 gives "#42". Any rank above 999 is
                // replaced by "999+" with no "#".
                string rankString = "#" + (info.Rank).ToString("N0");
                if (info.Rank > 999) { rankString = "999+"; }
                m_TxtRank.text = rankString;
            }

            m_TxtPoints.text = info.Points.ToString("N0");
            m_TxtName.text = info.Username;

            // A null reward, or one of any type other than Hard or Soft, hides the reward block.
            if (m_RectReward != null)
            {
                bool showReward = HasDisplayableReward(reward);
                m_RectReward.SetActive(showReward);
                if (showReward)
                {
                    m_ImgReward.sprite = GetRewardIcon(reward);
                    m_TxtReward.text = reward.Summary;
                }
            }
        }

        private bool HasDisplayableReward(Reward reward)
        {
            return reward == null ? false : DisplayableTypes.Contains(reward.Type);
        }

        private Sprite GetRewardIcon(Reward reward)
        {
            switch (reward.Type)
            {
                case RewardType.Soft: return m_SoftIcon;
                case RewardType.Hard: return m_HardIcon;

                // Only reached for types that HasDisplayableReward rejects, and Initialise hides
                // the block for those.
                default: return null;
            }
        }
    }
}
