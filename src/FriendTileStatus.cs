/// <summary>
/// Four states with None at zero; Online has the highest value, 3.
/// </summary>
public enum FriendTileStatus
{
	None,
	Offline,
	Busy,
	Online
}
