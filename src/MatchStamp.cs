/*
 * Collects match statistics as one stamp per round plus one stamp for each fighter. AddNewRound
 * must run before GetLastTurn, because CurrentRound stays null until then. CalculateResults resets
 * both fighter stamps, folds every round's stats into them, and then works out percentages for
 * both fighters and experience for the player only.
 */
using System.Collections.Generic;
using TSU;

public class MatchStamp
{
	public List<RoundStamp> Rounds{ get; private set; }
	public RoundStamp CurrentRound{ get; private set; }
	public FighterStamp OpponentStamp{ get; private set; }
	public FighterStamp PlayerStamp{ get; private set; }
	public GameLocation Location{ get; private set; }

	public static MatchStamp Temp()
	{
		// The object initializer runs after the constructor, so Rounds is still created; only the
		// two fighter stamps come from FighterStamp.Temp.
		return new MatchStamp() { OpponentStamp = FighterStamp.Temp(), PlayerStamp = FighterStamp.Temp()};
	}

	public MatchStamp()
	{
		Rounds = new List<RoundStamp>();
		OpponentStamp = new FighterStamp();
		PlayerStamp = new FighterStamp();
	}

	public TurnStamp GetLastTurn()
	{
		return CurrentRound.CurrentTurn;
	}

	/// <summary>
	/// Each stamp's OpponentHealth takes the other side's maximum: with player 100 and opponent 80,
	/// PlayerStamp gets MaxHealth 100 and OpponentHealth 80. Reset runs after the new values are in
	/// place.
	/// </summary>
	public void SetMaxHealth( int player, int opponent )
	{
		OpponentStamp.OpponentHealth = player;
		PlayerStamp.OpponentHealth = opponent;

		OpponentStamp.MaxHealth = opponent;
		PlayerStamp.MaxHealth = player;
		
		PlayerStamp.Reset();
		OpponentStamp.Reset();
	}

	public void SetLocation( GameLocation location )
	{
		this.Location = location;
	}

	public void SetLowestStamina( int player, int opponent )
	{
		OpponentStamp.ChangeStamina( opponent );
		PlayerStamp.ChangeStamina( player );
	}

	public void SetStamina( int player, int opponent )
	{
		PlayerStamp.ChangeCurrentStamina( player );
		OpponentStamp.ChangeCurrentStamina( opponent );
	}

	public void SetWinner( bool playerWon )
	{
		if (playerWon)
		{
			PlayerStamp.Won++;
		}
		else
		{
			OpponentStamp.Won++;
		}
	}

	public void AddNewRound()
	{
		CurrentRound = new RoundStamp();
		Rounds.Add( CurrentRound );
	}

	/// <summary>
	/// Both stamps are reset before the rounds are folded in, and percentages are computed only
	/// after every round has been added.
	/// </summary>
	public void CalculateResults()
	{ 
		PlayerStamp.Reset();
		OpponentStamp.Reset();

		for (int i = 0; i < Rounds.Count; i++)
		{
			Rounds[i].HealthTotal( PlayerStamp, OpponentStamp );
			Rounds[i].Strikes( PlayerStamp, OpponentStamp );
			Rounds[i].StrikeDefense( PlayerStamp, OpponentStamp );
			Rounds[i].Takedowns( PlayerStamp, OpponentStamp );
			Rounds[i].Targets( PlayerStamp, OpponentStamp );
			Rounds[i].HighValues( PlayerStamp, OpponentStamp );
			Rounds[i].NoDamageRecieved( PlayerStamp, OpponentStamp );
			Rounds[i].CagePositions( PlayerStamp, OpponentStamp );
			Rounds[i].StaminaUsed( PlayerStamp, OpponentStamp );
			Rounds[i].Weaknesses( PlayerStamp, OpponentStamp );
			Rounds[i].CombatMinigames( PlayerStamp, OpponentStamp );
			Rounds[i].BiggestHit( PlayerStamp, OpponentStamp );
			Rounds[i].MovesInTurn( PlayerStamp, OpponentStamp );
			Rounds[i].StatsBySecondaries( PlayerStamp, OpponentStamp );
		}
		
		OpponentStamp.CalculatePercentages();
		PlayerStamp.CalculatePercentages();
		
		PlayerStamp.CalculateExpFromMoves();
	}
}
