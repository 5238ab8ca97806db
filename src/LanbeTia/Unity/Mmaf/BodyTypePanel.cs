namespace LanbeTia.Unity.Mmaf {

	// Object representing a panel with selectable body types.
	public class BodyTypePanel : TilePanel<BodyTypeTile> {
	}
}
