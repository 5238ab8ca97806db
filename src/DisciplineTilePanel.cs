/// <summary>
/// Tile panel whose tiles are DisciplineTile items.
/// </summary>
public class DisciplineTilePanel : TilePanel<DisciplineTile>
{
}
