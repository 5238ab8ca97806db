/*
 * Skill tile grid that shows the locked overlay on tiles whose skill is not yet learned.
 */
using UnityEngine;

public class SkillTilePanel : TilePanel<SkillTile>
{
  protected override void InitialiseTile(SkillTile tile, IGameData data, Rect pos)
  {
    base.InitialiseTile(tile, data, pos);
    // Runs after base initialisation, reading the skill from tile.Item.
    tile.ToggleLocked(!tile.Item.IsLearned());
  }
}
