/*
 * Shows one league in the leagues list, relative to the user's current league. Earlier leagues
 * read as complete. The current league shows points progress and its prize icon, and is the only
 * clickable tile. Later leagues are locked with the summary hidden. Tile height grows with the
 * league index, so higher tiers are drawn taller.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LeagueTile : IconTile<LeaderboardLeague>
    {
        #region Variables

        [SerializeField]
        CurrencySprites m_CurrencyIcons;

        Image m_ImgPrize;
        Text m_TxtSummary;
        Text m_TxtName;
        #endregion

        #region IconTile Implementation

        protected override string ImgIconPath { get { return "ImgBg"; } }

        /// <summary>
        /// Automatic loading is off; PopulateWith loads the icon itself with the "Tile" variant.
        /// </summary>
        protected override bool AutoLoadIcon
        {
            get { return false; }
        }

        protected override void Awaken()
        {
            base.Awaken();

            m_ImgPrize = m_Transform.FindComponent<Image>("ImgPrize");
            m_TxtSummary = m_Transform.FindComponent<Text>("Summary/Txt");
            m_TxtName = m_Transform.FindComponent<Text>("Txt");
        }

        protected override void PopulateWith(LeaderboardLeague data)
        {
            base.PopulateWith(data);
            LoadIcon(data, "Tile", null);

            var currentId = GameState.User.Leaderboard.LeagueId;
            var currentIndex = LeaderboardLeague.GetLeagueIndex(currentId);

            // Leagues are compared by index, so the user's league id goes through the same
            // first-letter mapping as data.Index.
            var isCurrent = currentIndex == data.Index;
            ToggleFx(isCurrent);
            m_Button.ToggleInteractable(isCurrent);
            ToggleLocked(data.Index > currentIndex);

            if (data.Index < currentIndex)
            {
                m_TxtSummary.LocaliseText("rankings-leaguetile-complete");
            }
            else if (data.Index == currentIndex)
            {
                var points = GameState.User.Leaderboard.Points.ToString("N0");
                // Indices 0 to 2 show points out of the league maximum, with index 0 using the
                // proving wording. For example, index 1 with 1,200 points and a maximum of 2,500
                // gives the league text with "1,200" and "2,500". Indices 3 and above show points
                // only.
                if (data.Index < 3)
                {
                    var max = data.MaxPoints.ToString("N0");
                    if (data.Index == 0)
                    {
                        m_TxtSummary.LocaliseText("rankings-leaguetile-points-proving", points, max);
                    }
                    else
                    {
                        m_TxtSummary.LocaliseText("rankings-leaguetile-points-league", points, max);
                    }
                }
                else
                {
                    m_TxtSummary.LocaliseText("rankings-leaguetile-points-max", points);
                }
            }

            // The prize icon appears only on the current league, and only if it has prizes.
            m_ImgPrize.SetActive(isCurrent && data.Prizes.Count > 0);

            m_TxtName.text = data.Name;

            ResizeToIndex(data.Index);
        }

        /// <summary>
        /// Locking also hides the summary text.
        /// </summary>
        public override void ToggleLocked(bool state)
        {
            base.ToggleLocked(state);

            m_TxtSummary.SetActive(!state);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Height is 120 + 80 × index: index 0 gives 120 and index 4 gives 440. The anchor is
        /// offset by half the gap between root and tile heights, so a root of 600 and a tile of 200
        /// give anchor y −200. The button is then resized to match the new rect.
        /// </summary>
        void ResizeToIndex(int index)
        {
            var tileHeight = 120 + index * 80;
            var rootHeight = m_Root.rect.height;
            var y = rootHeight * .5f - tileHeight * .5f;

            m_Transform.SetAnchorPos(y: -y);
            m_Transform.SetHeight(tileHeight);

            m_Button.ResizeToRect();
        }
        #endregion
    }
}
