/// <summary>
/// Holds a match's winner and win method; SetResult keeps the first non-null winner and ignores
/// later calls.
/// </summary>
public class MatchResult
{
	public Fighter Winner{ get; private set; }
	public WinType WinMethod{ get; private set; }

	public MatchResult()
	{
	}
	
	public void SetResult( Fighter winner, WinType winType )
	{
		if (this.Winner == null)
		{
			this.Winner = winner;
			this.WinMethod = winType;
		}
	}
}
