/*
 * Records a match's winner and win method; once a winner is set, further SetResult calls are
 * ignored.
 */
namespace LanbeTia.Unity.Mmaf
{
	public class MatchResult
	{
		public Fighter Winner { get; private set; }
		public WinType WinMethod { get; private set; }
		
		public MatchResult(){}
		
		public void SetResult(Fighter winner, WinType winType)
		{
			if (Winner == null)
			{
				Winner = winner;
				WinMethod = winType;
			}
		}
	}
}
