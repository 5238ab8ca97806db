/*
 * A tile panel specialised to LeaderboardTile, adding no members of its own.
 */
namespace LanbeTia.Unity.Mmaf
{
    public class LeaderboardTilePanel : TilePanel<LeaderboardTile>
    {
    }
}
