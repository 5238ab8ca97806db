namespace LanbeTia.Unity.Mmaf {

	// Object representing a panel for displaying selectable discipline tiles.
	public class DisciplineIconPanel : TilePanel<DisciplineIconTile> {
	}
}
