/// <summary>
/// None is zero; the remaining colours, skin tones last, take consecutive values in declaration
/// order.
/// </summary>
public enum EquipmentColour
{
	None,
	Black, DarkBlue, Blue,
	Purple, Pink,
	Red, Orange, MidOrange,
	Yellow, LightYellow,
	Green, Cyan,
	DarkGrey, Grey, LightGrey,
	DarkBrown, LightBrown,
	White,
	SkinLight, SkinFair, SkinTanned, SkinOlive, SkinBrown, SkinBlack
}
