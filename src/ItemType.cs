/// <summary>
/// Clothing item kinds, in the order of their layers from the inner torso down to the leg armour.
/// </summary>
public enum ItemType
{
	RashGuardSleeved,
	RashGuardSleeveless,
	Tshirt,
	GiSleeved,
	GiSleeveless,
	TudoShorts,
	Leggings,
	Shorts,
	GiTrousers,
	KneeLeft,
	KneeRight,
	AnkleLeft,
	AnkleRight,
	ArmourKnee,
	ArmourShin,
	ArmourShinKnee
}
