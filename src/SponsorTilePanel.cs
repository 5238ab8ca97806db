using System;
using UnityEngine;

/// <summary>
/// Hands its own Swap and Claim delegates to every tile it creates, so handlers must be set before
/// tiles are initialised.
/// </summary>
public class SponsorTilePanel : TilePanel<SponsorTile>
{
	public Action<SponsorState> Swap = (msg) => {};
	public Action<Sponsor> Claim = (msg) => {};

	protected override void InitialiseTile(SponsorTile tile, IGameData data, Rect pos)
	{
		base.InitialiseTile(tile, data, pos);
		tile.Swap = Swap;
		tile.Claim = Claim;
	}
}
