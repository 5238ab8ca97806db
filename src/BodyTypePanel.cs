/// <summary>
/// For selecting body types.
/// </summary>
public class BodyTypePanel : TilePanel<BodyTypeTile>
{

}
