/*
 * Holds the gym scene name plus four more string constants, shared by name.
 */
namespace Environments
{
	public static class Gym
	{
		public const string SceneName = "GymEnvironment";
		public const string Flythrough = "Flythrough";
		public const string TrainingVersus = "TrainingVersus";
		/// <summary>
		/// Its text is ToLeaderboard, not the constant's own name.
		/// </summary>
		public const string Leaderboard = "ToLeaderboard";
		public const string Arena = "Arena";
	}
}
