/*
 * Tile panel that gives its swap and claim handlers to each sponsor tile as it is initialised, so
 * that tile buttons reach the panel's listeners.
 */
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class SponsorTilePanel : TilePanel<SponsorTile>
{
	public Action<SponsorState> Swap = (msg) => {};
	public Action<Sponsor> Claim = (msg) => {};

	protected override void InitialiseTile(SponsorTile tile, IGameData data, Rect pos, int index)
	{
		base.InitialiseTile(tile, data, pos, index);
		tile.Swap = Swap;
		tile.Claim = Claim;
	}
}
