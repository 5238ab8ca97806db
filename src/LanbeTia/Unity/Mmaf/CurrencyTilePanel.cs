/*
 * Binds the generic tile panel to currency tiles; it adds no members.
 */
namespace LanbeTia.Unity.Mmaf
{
    public class CurrencyTilePanel : TilePanel<CurrencyTile>
    {
    }
}
