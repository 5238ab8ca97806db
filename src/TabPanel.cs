/*
 * Forwards badge counts to tab tiles, either to the one tile found by id (ignored if none is
 * found) or to every tile.
 */
using UnityEngine;

public class TabPanel : TilePanel<TabTile>
{
    public void SetLabelCount(string id, int count)
    {
        var tile = Find(id);
        if (tile != null) tile.SetLabelCount(count);
    }

    public void SetLabelCount(int count)
    {
        Tiles.ForEach(t => t.SetLabelCount(count));
    }
}
