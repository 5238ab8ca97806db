/*
 * Gives the debug environment one compile-time scene name constant for callers.
 */
namespace Environments
{
	public static class Debug
	{
		public const string SceneName = "DebugEnvironment";
	}
}
