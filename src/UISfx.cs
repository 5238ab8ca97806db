/// <summary>
/// None is zero; five sound kinds follow, numbered 1 to 5.
/// </summary>
public enum UISfx
{
	None, Xp, XpEnd, Level, Ticker, Swoosh
}
