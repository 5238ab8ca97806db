/// <summary>
/// None is zero, then twenty-one layers numbered consecutively; inserting one renumbers every layer
/// after it.
/// </summary>
public enum EquipmentLayer
{
	None,

	Hat,
	Hair,
	Face,
	Eyes,
	Beard,
	FaceAccessory,
    TorsoInner,
    TorsoMedium,
    TorsoOuter,
	Hands,
	LegInner,
	LegOuter,
	KneeSupports,
	KneeArmour,
	AnkleSupports,
	AnkleArmour,
    BodyTattoo,
    FaceTattoo,
    MouthGuard,
    Glasses,
    ArmAccessory
}
