/*
 * Draws one leaderboard row. Ranks 1 to 3 get a sprite from m_RankImages; lower ranks get a number
 * whose font shrinks as the rank grows. The current user's row gets its own colours. PlayFxRank
 * clones a rank effect under the tile, and any earlier clone is destroyed both then and when the
 * tile is filled again, so a reused tile never carries an old effect.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LeaderboardTile : Tile<LeaderboardUser>
    {
        #region Variables

        /// <summary>
        /// Maps a minimum rank to a font size. The smallest size whose threshold the rank reaches
        /// wins: rank 50 gets 30, 1,500 gets 25 and 12,000 gets 20.
        /// </summary>
        static readonly Dictionary<int, int> TextSizes = new Dictionary<int, int>()
            {{0, 30}, {1000, 25}, {10000, 20}};

        [SerializeField]
        GameObject m_FxRanked;

        [SerializeField]
        Color m_PlayerPointsColour;

        [SerializeField]
        Color m_PlayerBgColour;

        [SerializeField]
        Color m_UserPointsColour;

        [SerializeField]
        Color m_UserBgColour;

        [SerializeField]
        List<Sprite> m_RankImages;

        RectTransform m_RankNumber;
        RectTransform m_RankTop;
        Image m_ImgPointsBg;
        Image m_ImgRank;
        Image m_ImgBg;
        Text m_TxtUsername;
        Text m_TxtPoints;
        Text m_TxtRank;

        UiEffect m_FxRank;
        #endregion

        #region Tile Implementation

        protected override void Awaken()
        {
            base.Awaken();

            m_RankNumber = m_Transform.FindRect("Rank/Number");
            m_RankTop = m_Transform.FindRect("Rank/Top");

            m_ImgPointsBg = m_Transform.FindComponent<Image>("Points/ImgBg");
            m_ImgRank = m_RankTop.FindComponent<Image>("ImgBg");
            m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
            m_TxtUsername = m_Transform.FindComponent<Text>("TxtUsername");
            m_TxtPoints = m_Transform.FindComponent<Text>("Points/Txt");
            m_TxtRank = m_RankNumber.FindComponent<Text>("Txt");
        }

        protected override void PopulateWith(LeaderboardUser data)
        {
            CleanupFx();

            // Top ranks 1, 2 and 3 pick m_RankImages entries 0, 1 and 2 through data.Rank - 1.
            var isTop = data.Rank <= 3;
            m_RankNumber.SetActive(!isTop);
            m_RankTop.SetActive(isTop);

            if (isTop)
            {
                m_ImgRank.sprite = m_RankImages.WrapIndex(data.Rank - 1);
            }
            else
            {
                // Starts at int.MaxValue so that the first threshold the rank reaches sets the
                // size. The 0 key ensures every non-negative rank gets at least one match.
                var minFontSize = int.MaxValue;
                foreach (var size in TextSizes)
                {
                    if (data.Rank >= size.Key)
                    {
                        minFontSize = minFontSize.Min(size.Value);
                    }
                }

                // "N0" adds thousands separators, so 12000 shows as 12,000 in invariant-style
                // cultures.
                m_TxtRank.text = data.Rank.ToString("N0");
                m_TxtRank.fontSize = minFontSize;
            }

            // The row counts as the player's when its id matches the current user's id.
            var isPlayer = GameState.User.Id == data.Id;
            m_ImgPointsBg.color = isPlayer ? m_PlayerPointsColour : m_UserPointsColour;
            m_ImgBg.color = isPlayer ? m_PlayerBgColour : m_UserBgColour;
            m_TxtPoints.text = data.Points.ToString("N0");
            m_TxtUsername.text = data.Username;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Destroys any running effect first, then clones the prefab under this tile; the clone
        /// destroys itself when it finishes playing.
        /// </summary>
        public void PlayFxRank()
        {
            CleanupFx();

            m_FxRank = Utilities.Clone<UiEffect>(m_FxRanked, m_Transform);
            m_FxRank.Play(() => Destroy(m_FxRank.gameObject));
        }

        void CleanupFx()
        {
            if (m_FxRank != null)
            {
                Destroy(m_FxRank.gameObject);
            }
        }
        #endregion
    }
}
