/*
 * Tile panel specialised for VIP quest tiles, adding nothing of its own.
 */
namespace LanbeTia.Unity.Mmaf {

    public class VipQuestPanel : TilePanel<VipQuestTile> {

    }

}
