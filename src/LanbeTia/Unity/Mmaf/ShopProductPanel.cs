/*
 * Product tile grid that hides the unequipped marker on every tile as it is initialised.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class ShopProductPanel : TilePanel<ShopProductTile> {
        protected override void InitialiseTile(ShopProductTile tile, IGameData data, Rect pos, int index) {
            base.InitialiseTile(tile, data, pos, index);
            tile.ToggleUnequipped(false);
        }
    }
}
