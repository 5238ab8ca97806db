/*
 * Tile panel for TournamentTile that adds no members of its own.
 */
namespace LanbeTia.Unity.Mmaf
{
	public class TournamentTilePanel : TilePanel<TournamentTile>
	{
	}
}
