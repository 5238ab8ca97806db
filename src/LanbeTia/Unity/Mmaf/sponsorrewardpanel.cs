using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The <see cref="TilePanel{SponsorRewardTile}"/> responsible for rendering a list of <see cref="SponsorReward"/> data.
    /// </summary>
    public class SponsorRewardPanel : TilePanel<SponsorRewardTile>
    {
        private LoadedSponsorTileHandler m_OnTileLoaded;

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        /// <param name="tile">Tile.</param>
        /// <param name="data">Data.</param>
        /// <param name="pos">Position.</param>
        /// <param name="index">Index.</param>
        protected override void InitialiseTile(SponsorRewardTile tile, IGameData data, Rect pos, int index)
        {
            // The handler must be set before the base initialises the tile, because the base may
            // populate it and start loading its reward.
            tile.SetOnLoaded(m_OnTileLoaded);
            base.InitialiseTile(tile, data, pos, index);
        }

        /// <summary>
        /// Sets the tile loaded handler.
        /// </summary>
        /// <param name="handler">Handler.</param>
        public void SetTileLoadedHandler(LoadedSponsorTileHandler handler)
        {
            m_OnTileLoaded = handler;
        }
    }
}
