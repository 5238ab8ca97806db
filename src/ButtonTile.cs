/// <summary>
/// Tile that displays ButtonTileData; its PopulateWith override leaves the tile unchanged.
/// </summary>
public class ButtonTile : Tile<ButtonTileData>
{
    protected override void PopulateWith(ButtonTileData data)
    {
        
    }
}
