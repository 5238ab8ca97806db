/// <summary>
/// Tile panel that lists a discipline's ranks as selectable belts.
/// </summary>
public class TrainingRankPanel : TilePanel<TrainingRankTile>
{
}
