namespace LanbeTia.Unity.Mmaf {

	// Object representing a panel with selectable head types.
	public class HeadTypePanel : TilePanel<HeadTypeTile> {
	}
}
