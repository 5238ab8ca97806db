/// <summary>
/// Four statuses in this order, so Read is zero and the default.
/// </summary>
public enum MessageStatus
{
	Read, Unclaimed, Unread, Claimed
}
