/*
 * A tile panel for TeamTile that adds nothing to the generic TilePanel behaviour.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class TeamTilePanel : TilePanel<TeamTile>
	{
	}
}
