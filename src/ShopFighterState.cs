/// <summary>
/// Idle is zero and the default; seven body-area states follow.
/// </summary>
public enum ShopFighterState
{
	Idle,
	Head, Body, Arms, Hands1, Hands2, Legs, Feet
}
