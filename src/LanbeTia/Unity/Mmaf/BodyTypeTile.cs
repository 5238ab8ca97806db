namespace LanbeTia.Unity.Mmaf {

	// Object representing a tile for use with-in a body type panel.
	public class BodyTypeTile : IconTile<BodyType> {
	}
}
