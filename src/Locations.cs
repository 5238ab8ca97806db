/// <summary>
/// None is zero, followed by twelve named points numbered consecutively.
/// </summary>
public enum Locations
{
	None,
	LeftHand, RightHand, LeftKnee, RightKnee, LeftFoot, RightFoot, LeftElbow, RightElbow,
	Center, Chest, Neck, Hip
}
