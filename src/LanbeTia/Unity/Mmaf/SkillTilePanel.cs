using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class SkillTilePanel : TilePanel<SkillTile>
    {
        protected override void InitialiseTile(SkillTile tile, IGameData data, Rect pos)
        {
            base.InitialiseTile(tile, data, pos);
            // Runs after the base setup so the lock state is applied to the already initialised
            // tile.
            tile.ToggleLocked(!tile.Item.IsLearned());
        }
    }
}
