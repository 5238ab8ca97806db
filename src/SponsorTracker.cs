/*
 * Bundles the context that a sponsor requirement reads: the fighter stamp, customisation, location
 * and an optional training session. The InitialiseAs methods fill it from the combat or training
 * singletons before it is passed to requirement updates.
 */
using LanbeTia.Unity.Mmaf;

public class SponsorTracker 
{
	#region Properties

	public CustomiseState Customise { get; private set; }

	public GameLocation Location { get; private set; }

	public FighterStamp Stamp { get; private set; } 

	public TrainingSession Session { get; private set; }

	#endregion

	#region Methods

	/// <summary>
	/// Leaves Session untouched, so a new tracker set up for combat has no session and
	/// training-session tasks fail.
	/// </summary>
	public void Initialise ( FighterStamp stamp, CustomiseState customise, GameLocation location )
	{
		Customise = customise;
		Location = location;
		Stamp = stamp;
	}

	public void Initialise ( FighterStamp stamp, CustomiseState customise, GameLocation location, TrainingSession session )
	{
		Initialise ( stamp, customise, location );
		Session = session;
	}

	public void InitialiseAsCombat ()
	{
		Initialise ( Singleton<CombatInfo>.Instance.Match.Stamp.PlayerStamp, GameState.Fighter.Customisation, Singleton<CombatInfo>.Instance.Match.Location );
	}

	public void InitialiseAsSparring ()
	{
		Initialise ( Singleton<CombatInfo>.Instance.Match.Stamp.PlayerStamp, GameState.Fighter.Customisation, Singleton<CombatInfo>.Instance.Match.Location, Singleton<TrainingInfo>.Instance.Session );
	}

	public void InitialiseAsMinigame ()
	{
		// Uses a new blank stamp and the Sparring location, so location filters see Sparring.
		Initialise ( new FighterStamp (), GameState.Fighter.Customisation, GameLocation.Sparring, Singleton<TrainingInfo>.Instance.Session );
	}

	#endregion
}
