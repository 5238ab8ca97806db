/// <summary>
/// Three comparison kinds, followed by a delegate that takes a CurrencyType.
/// </summary>
public enum ObjectiveComparison
{
	GreaterEquals,
	Less,
	Equals
}
public delegate void OpenCurrencyHandler(CurrencyType type);
