/// <summary>
/// Tile panel that holds the sessions and rewards of one training rank.
/// </summary>
public class TrainingNodePanel : TilePanel<TrainingNodeTile>
{
}
