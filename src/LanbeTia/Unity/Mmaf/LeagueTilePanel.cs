/*
 * A tile panel specialised to LeagueTile, adding no members of its own.
 */
namespace LanbeTia.Unity.Mmaf
{
    public class LeagueTilePanel : TilePanel<LeagueTile>
    {
    }
}
