/*
 * A TilePanel specialised for ButtonTile, with no added members.
 */
namespace LanbeTia.Unity.Mmaf {
    public class ButtonTilePanel : TilePanel<ButtonTile> {
    }
}
