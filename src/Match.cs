using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Match class to hold the data for the current fight
/// </summary>

public class Match
{
	//Const to say how many rounds a normal match lasts (non gambit)
	const int BaseRounds = 3;
	//The opponent fighter
	public Fighter Opponent { get; private set; }
	
	//The player fighter
	public Fighter Player { get; private set; }
	
	//List of rounds
	public List<Round> Rounds { get; private set; }
	
	//How many rounds does this match last? (given from combat info)
	public int RoundCount { get; set; }
	
	//How many turns currently?
	public int TurnCount { get; set; }
	
	public int TurnsPerRound { get; private set; }

	//Was it a knock out, submissions ect
	public MatchResult Result { get; private set; }
	
	public MatchStamp Stamp { get; set; }

	public AiType Difficulty { get; set; }
	
	public MatchType Type { get; set; }

	public GameLocation Location { get; private set; }
	
	public float WinTime { get; set; }

	//Have this match's leaderboard points been posted?
	private bool m_PointsSent;
	
	//Returns true if either knocked out ect, or time ran out
	public bool MatchOver
	{
		get
		{
			// NoContest counts as not over even though a result was set, so a match settled that
			// way keeps running until another check changes the result.
			return Result.WinMethod != WinType.None && Result.WinMethod != WinType.NoContest;
		}
	}
	
	//Returns true if it's an end of round
	public bool PointVictory
	{
		get
		{
			// True whenever the number of rounds played is a whole multiple of RoundCount, e.g. 3
			// of 3 or 6 of 3; a RoundCount of zero would throw on the modulo.
			return Rounds.Count % RoundCount == 0;
		}
	}
	
	//Returns true if a certain amount of turns has been reached
	public bool RoundOver
	{
		get
		{
			// TurnsPerRound stays zero until Initialise runs, so reading this before then divides
			// by zero.
			return TurnCount % TurnsPerRound == 0;
		}
	}

	//Set default values
	public Match()
	{
		Rounds = new List<Round>();
		Result = new MatchResult();
		Stamp = new MatchStamp();
		Type = MatchType.PvE;
		Difficulty = AiType.Medium;
		RoundCount = BaseRounds;
		Location = GameLocation.None;
	}
	
	/// <summary>
	/// Type must be set before this call, because it picks between the sparring discipline skills
	/// and every non-basic learned skill, which the player fights with unless its deck is full.
	/// </summary>
	public void Initialise( FighterProfile player, FighterProfile opponent )
	{
		var skills = Singleton<Data>.Instance.Skills.GetSkillsExceptBasic();

		MatchInfo combatInfo = Singleton<CombatInfo>.Instance.Info;

		TurnsPerRound = combatInfo.TurnCount;
		
		Opponent = new Fighter( opponent );
		Player = new Fighter( player );

		//Only need to do this when sparring
		if ( Type == MatchType.Sparring )
		{
			//Pull skills depending on the discipline we are sparring with
			skills = FilterByLearned( Singleton<Data>.Instance.Skills.GetSkills( Singleton<TrainingInfo>.Instance.Discipline.Type ) );
		}
		else
		{
			skills = FilterByLearned( skills );
		}

		var pSkills = combatInfo.GetPlayerSkills();

		//Initialise the fighters in the match with the skills
		if ( pSkills.Count > 0 )
		{
			// Skills supplied by combat info replace the filtered pool and keep their order, unlike
			// the shuffled fallback below.
			skills = pSkills;
			Player.InitialiseFixed( skills );
		}
		else if ( Type != MatchType.Sparring && player.Decks.IsActiveValid() )
		{
			// A full deck of the fighter's own is fought with, so its combat managers draw from it.
			Player.Initialise();
		}
		else
		{
			Player.Initialise( skills );
		}

		var oSkills = combatInfo.GetOpponentSkills();

		if ( oSkills.Count > 0 )
		{
			Opponent.InitialiseFixed( oSkills );
		}
		else
		{
			Opponent.Initialise( opponent.Decks.Active );
		}

		// Zero or below means no override, so a fighter keeps the health its profile gives; the
		// stamina overrides follow the same rule.
		if ( combatInfo.OpponentHealth > 0 )
        {
			Opponent.SetHealth( combatInfo.OpponentHealth );
        }

		if (combatInfo.PlayerHealth > 0)
		{
			Player.SetHealth(combatInfo.PlayerHealth);
		}

		if (combatInfo.PlayerMaxStamina > 0)
		{
			Player.SetMaxStamina(combatInfo.PlayerMaxStamina);
		}

		if (combatInfo.OpponentMaxStamina > 0)
		{
			Opponent.SetMaxStamina(combatInfo.OpponentMaxStamina);
		}
		
		// This overwrites the BaseRounds default, so a RoundCount of zero from combat info would
		// break PointVictory.
		RoundCount = combatInfo.RoundCount;

		// This runs last so the stamp records max health after any health overrides above.
		Stamp.SetMaxHealth( Player.MaxHealth, Opponent.MaxHealth );
	}
    private List<Skill> FilterByLearned(List<Skill> skills)
    {
		return skills.FindAll(s => !s.IsLocked());
    }

    public void SetLocation(GameLocation location)
    {
        this.Location = location;
        Stamp.SetLocation(location);
    }

    public void SetResult(Fighter winner, WinType type)
	{
		Result.SetResult( winner, type );

		// Spectate and EvE matches record the result but update no win or loss, stamp winner,
		// director or ranked points.
		if ( Type != MatchType.Spectate && Type != MatchType.EvE )
		{
			// The fighter's win and loss record is only touched when a fighter exists and no
			// training session is running.
			bool updateXp = GameState.Fighter != null && !Singleton<TrainingInfo>.Instance.InTraining;
			Singleton<CombatInfo>.Instance.JustWon = (winner == Player);
			if ( Singleton<CombatInfo>.Instance.JustWon )
			{
				// A player win by NoContest is stamped and recorded as a loss.
				if ( Result.WinMethod != WinType.NoContest )
				{
					Stamp.SetWinner( true );
					if ( updateXp )
					{
						GameState.Fighter.State.AddWin();
					}
				}
				else
				{
					Stamp.SetWinner( false );
					if ( updateXp )
					{
						GameState.Fighter.State.AddLoss();
					}
				}
			}
			else
			{
				Stamp.SetWinner( false );
				if ( updateXp )
				{
					GameState.Fighter.State.AddLoss();
				}
                
                if ( Singleton<CombatInfo>.Instance.Director != null )
                {
                    Singleton<CombatInfo>.Instance.Director.SetResult( type );
                }
			}

			if ( Type == MatchType.PvP )
			{
				if ( winner == Player )
				{
					// PvP gives 10 points for a player win and takes 5 for any other result,
					// including a NoContest win by the player.
					MonoSingleton<Kimura>.Instance.SendPoints(10);
				}
				else
				{
					MonoSingleton<Kimura>.Instance.SendPoints(-5);
				}
			}

			// Ranked fights post their leaderboard points here; a quit (NoContest) is posted by the
			// combat screen, which knows the points of a quit.
			if ( Result.WinMethod != WinType.NoContest )
			{
				AttemptSendPvpPoints( false );
			}
		}
	}

	/// <summary>
	/// Ranked fights count for the leaderboard: the lobby and the quick fight against another
	/// player's fighter.
	/// </summary>
	public bool IsLeaderboardLegal()
	{
		return Location == GameLocation.Ranked || Location == GameLocation.RankedQuick;
	}

	/// <summary>
	/// Posts the player's points for a decided ranked fight, once per match. The standing before
	/// and the points are kept for the points dialog of the rewards screen.
	/// </summary>
	public void AttemptSendPvpPoints( bool quit )
	{
		Tuple<int, int> points = IsLeaderboardLegal() && !m_PointsSent ? RewardFormula.GetLeaderboardPoints( this, quit ) : null;
		if ( points == null )
		{
			return;
		}

		m_PointsSent = true;
		bool won = Result.Winner == Player;
		LeaderboardState leaderboard = GameState.User.Leaderboard;
		int score = leaderboard.GetAdjustedScore( won ? points.A : points.B );
		leaderboard.UpdateWinStreak( won );

		RewardFormula.OldScore = leaderboard.Points;
		RewardFormula.PendingScore = score;
		MonoSingleton<Kimura>.Instance.PostLeaderboardScore( score );
	}
	
	public Fighter CheckForTechnicalKnockout( bool allowLoss = true )
	{
		if ( Result.WinMethod != WinType.None )
		{
			return null;
		}

		// Player health is checked first, so if both fighters reach zero the opponent is given the
		// win.
		if ( Player.Health <= 0 && allowLoss )
		{
			SetResult( Opponent, WinType.TKO );
			// This returns the fighter who lost, not the winner.
			return Player;
		}
		
		if ( Opponent.Health <= 0 && allowLoss )
		{
			SetResult( Player, WinType.TKO );
			return Opponent;
		}

		return null;
	}
	
	public void CheckForSubmission( bool allowLoss = true )
	{
		if ( Result.WinMethod != WinType.None )
		{
			return;
		}
		
		// Both checks can pass, and the second SetResult then overwrites the first, so the player
		// wins a double submission; the same holds for knockouts below.
		if ( Player.ActiveEffects.BeenSubmit && allowLoss )
		{
			SetResult( Opponent, WinType.Submission );
		}
		
		if ( Opponent.ActiveEffects.BeenSubmit && allowLoss )
		{
			SetResult( Player, WinType.Submission );
		}
	}
	
	public void CheckForKnockout ( bool allowLoss = true )
	{
		if ( Result.WinMethod != WinType.None )
		{
			return;
		}
		
		if ( Player.ActiveEffects.BeenKoed && allowLoss )
		{
			SetResult( Opponent, WinType.KO );
		}
		
		if ( Opponent.ActiveEffects.BeenKoed && allowLoss )
		{
			SetResult( Player, WinType.KO );
		}
	}
	
	public void NextRound()
	{
		Stamp.AddNewRound();
		
		Round newRound = new Round();
		// Rounds are numbered from 1, so the first call makes round 1.
		newRound.SetRoundNumber( Rounds.Count + 1 );
		
		Rounds.Add( newRound );
		
		// Turns count from zero within each round, which RoundOver depends on.
		TurnCount = 0;
	}
	
	//Clears both the fighter effects
	public void ClearFighterEffects()
	{
		Player.ActiveEffects.ClearTurnBasedEffects();
		Opponent.ActiveEffects.ClearTurnBasedEffects();
	}

	public void ClearStaminaEffects()
	{
		Player.ActiveEffects.ClearStaminaModifier();
		Opponent.ActiveEffects.ClearStaminaModifier();
	}
}
