namespace LanbeTia.Unity.Mmaf {
	
	// Object representing a tile for use with-in a wearable panel.
	public class CreationProductTile : IconTile<EquippableProduct> {
	}
}
