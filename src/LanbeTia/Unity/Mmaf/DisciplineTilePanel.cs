namespace LanbeTia.Unity.Mmaf {

  // Object representing a panel for displaying selectable discipline tiles.
  public class DisciplineTilePanel : TilePanel<DisciplineTile> {
  }
}
