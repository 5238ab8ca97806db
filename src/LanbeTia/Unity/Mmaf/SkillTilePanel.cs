/*
 * After the base sets up each tile, marks it locked when its skill has not been learned.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class SkillTilePanel : TilePanel<SkillTile>
    {
        protected override void InitialiseTile(SkillTile tile, IGameData data, Rect pos, int index)
        {
            base.InitialiseTile(tile, data, pos, index);
            tile.ToggleLocked(!tile.Item.IsLearned());
        }
    }
}
