namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Data structure that holds information about a combat round for the result screen at the end of a match.
	/// </summary>
	public class MoveWinnerInfo
	{
		/// <summary>
		/// Properties are only assigned here, so each record stays fixed once created.
		/// </summary>
		public MoveWinnerInfo (bool offence, Skill winner, bool won)
		{
			// False marks an exchange where the player was defending.
			PlayerOffence = offence;
			Winner = winner;
			PlayerHasWon = won;

		}

		// Player's attack move against Opponents defence move
		public bool PlayerOffence { get; private set; }
		// The skill that won the this combat round
		public Skill Winner { get; private set; }
		// Did the player win or lose this combat round
		public bool PlayerHasWon { get; private set; }

	}
}
