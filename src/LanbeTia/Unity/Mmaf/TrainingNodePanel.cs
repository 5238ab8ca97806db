/*
 * Tile panel for training nodes that passes each tile a loaded callback and hides the arrow on the
 * last tile after population.
 */
namespace LanbeTia.Unity.Mmaf
{
    public class TrainingNodePanel : TilePanel<TrainingNodeTile>
    {
        private LoadedNodeTileHandler m_OnTileLoaded = (TrainingNodeTile arg) => { };

        protected override void InitialiseTile(TrainingNodeTile tile, IGameData data, UnityEngine.Rect pos, int index)
        {
            tile.SetOnLoaded(m_OnTileLoaded);
            base.InitialiseTile(tile, data, pos, index);
        }

        protected override void OnPopulated()
        {
            base.OnPopulated();
            if (Tiles.Count > 0)
            {
                Tiles.Last().ToggleArrow(false);
            }
        }

        /// <summary>
        /// Only tiles initialised after this call get the new handler; existing tiles keep the one
        /// they have.
        /// </summary>
        public void SetTileLoadedHandler(LoadedNodeTileHandler handler)
        {
            m_OnTileLoaded = handler;
        }
    }

}
