#if TWINS // from another version; the LanbeTia.Unity.Mmaf copy is built
/// <summary>
/// None is 0, so an unset friend status reads as None.
/// </summary>
public enum FriendStatus
{
	/// <summary>
	/// No friends
	/// </summary>
	None,
	Accept,
	Reject,
	Cancel,
	Request,
	Remove
}
#endif
/// <summary>
/// Both arguments are strings, so swapping user and fighter ids still compiles.
/// </summary>
public delegate void FightFriendHandler(string userId, string fighterId);
