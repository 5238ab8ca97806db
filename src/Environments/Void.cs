/*
 * Exposes the void environment's scene name as one compile-time string constant.
 */
namespace Environments
{
	public static class Void
	{
		public const string SceneName = "VoidEnvironment";
	}
}
