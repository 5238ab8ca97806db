/// <summary>
/// A panel for selecting currencies from.
/// </summary>
public class CurrencyTilePanel : TilePanel<CurrencyTile>
{

}
