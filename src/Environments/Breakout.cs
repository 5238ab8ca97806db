/*
 * Groups the breakout scene name and two fighter string constants for callers.
 */
namespace Environments
{
	public static class Breakout
	{
		public const string SceneName = "BreakoutEnvironment";
		public const string NextFighter = "NextFighter";
		public const string PrevFighter = "PrevFighter";
	}
}
