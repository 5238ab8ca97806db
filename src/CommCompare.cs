/// <summary>
/// Four comparison kinds with implicit values 0 to 3; GreaterThan is the default.
/// </summary>
public enum CommCompare
{
	GreaterThan, Equals, LessThan, NotEqual
}
