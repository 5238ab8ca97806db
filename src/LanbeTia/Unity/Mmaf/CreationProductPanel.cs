namespace LanbeTia.Unity.Mmaf {
	
	// Object representing a panel showing icons for selectable
	// equipment including hair, tops, bottoms, etc.
	public class CreationProductPanel : TilePanel<CreationProductTile> {
	}
}
