namespace LanbeTia.Unity.Mmaf {

	// Object representing a tile for use with-in a head type panel.
	public class HeadTypeTile : IconTile<HeadType> {
	}
}
