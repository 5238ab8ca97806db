/// <summary>
/// Soft is 0, so an unset currency reads as Soft.
/// </summary>
public enum CurrencyType 
{
	/// <summary>
	/// Soft ~ Coin
	/// </summary>
	Soft,

	/// <summary>
	/// Hard ~ Buckz
	/// </summary>
	Hard,
	Energy,
	Real
}
