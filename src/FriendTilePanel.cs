/* UnityEngine */  using UnityEngine;

/// <summary>
/// Tile panel for FriendTile tiles; it adds no members of its own.
/// </summary>
public class FriendTilePanel : TilePanel<FriendTile> {

}
