/// <summary>
/// Tile panel specialised for ButtonTile, adding no members of its own.
/// </summary>
public class ButtonTilePanel : TilePanel<ButtonTile>
{
}
