/*
 * Concrete tile panel of browseable product tiles, adding nothing to TilePanel.
 */
using UnityEngine;

public class BrowseableProductPanel : TilePanel<BrowseableProductTile>
{
}
