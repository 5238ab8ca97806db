/// <summary>
/// Two sort orders; Newest is zero and so the default.
/// </summary>
public enum CustomiseSort
{
	Newest, Oldest
}
