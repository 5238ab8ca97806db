/*
 * Resolves one exchange between a bottom and a top fighter by pairing attacking skills with
 * defending ones. Initialise builds a fresh CruncherHolder in the static _Holder: each side's
 * chosen skills get a tier number from their secondary (offence or defence table, depending on who
 * attacks), tier-0 secondaries fire, and both lists are sorted by tier. GetResults then calls
 * GetResult until both lists are empty; each call takes the first offence, finds a defence sharing
 * a target, trades values between them, removes spent skills and returns one CruncherResult.
 * Initialise must run before GetResults, since every step reads _Holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TSU;
using Random = UnityEngine.Random;

public static class Cruncher{
	/// <summary>
	/// Shared by every static method here and replaced on each Initialise call, so the skill lists
	/// and the body-part damage totals start over at that point.
	/// </summary>
	public static CruncherHolder _Holder;
	
	public static void Initialise( TurnTracker bottom, TurnTracker top, ResultEffects bottomEffects, ResultEffects topEffects )
	{
		_Holder = new CruncherHolder();

		// Only bottom's State is checked; top gets the opposite table whatever its own State is.
		// BottomOffense set here decides what GetOffense and GetDefense return for the rest of the
		// round.
		if (bottom.State == Category.Offence)
		{
			_Holder.BottomOffense = true;
			_Holder.BottomOrdered = SortOffense(bottom.ChosenSkills);
			_Holder.TopOrdered = SortDefense(top.ChosenSkills);
		}
		else
		{
			_Holder.BottomOffense = false;
			_Holder.BottomOrdered = SortDefense(bottom.ChosenSkills);
			_Holder.TopOrdered = SortOffense(top.ChosenSkills);
		}
		// PreCombatEffects with order 0 fires secondaries only for tier-0 skills, before any
		// clash. BottomOffense and both lists must already be set, because a CleanHit check calls
		// FindDefense on the defending list. The bottom list is processed first, so a top CleanHit
		// is checked against a bottom list already changed by its own tier-0 effects.
		_Holder.BottomOrdered = _Holder.PreCombatEffects( _Holder.BottomOrdered, 0 );
		_Holder.TopOrdered = _Holder.PreCombatEffects( _Holder.TopOrdered, 0 );
		// Sorting again is needed because Combo can append skills to the end of a list. List.Sort
		// is not stable, so skills of equal tier may change their relative order.
		_Holder.BottomOrdered = SortOrderedList(_Holder.BottomOrdered);
		_Holder.TopOrdered = SortOrderedList(_Holder.TopOrdered);
		

		_Holder.BottomEffects = bottomEffects;
		_Holder.TopEffects = topEffects;
	}

	/// <summary>
	/// Runs through the combat skill sets and looks for clashes.
	/// </summary>
	/// <returns>The results.</returns>
	public static List<CruncherResult> GetResults()
	{
		List<CruncherResult> list = new List<CruncherResult>();
		
		// Check for quick end case
		if ((_Holder.GetOffense().Count == 0 && _Holder.GetDefense().Count == 0))
		{
			// Simple speed KO of some sort
			CruncherResult result = new CruncherResult();
			// With no skills on either side, one result with no skills and zero damage records
			// only which side was attacking.
			result.LeftOffence = _Holder.BottomOffense;
			list.Add( result );
		}

		// Check for end of round
		while (_Holder.GetOffense().Count > 0 || _Holder.GetDefense().Count > 0)
		{
			// Under normal circumstances
			CruncherResult result = GetResult();
			// GetResult removes spent skills from the holder lists, and this loop stops only once
			// both lists are empty.
			list.Add( result );
		}
		
		// Check for damage
		bool touched = false;
		// touched becomes true if any pairing dealt damage to either side, counter damage
		// included.
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].DamageTaken())
			{
				touched = true;
				break;
			}
		}

		// If no damage, apply takedowns
		if (touched == false)
		{
			// When nothing dealt damage, each pairing that had both an offence and a defence with
			// Value of 0 or more lets the defence apply its Takedown and DefenseTransition
			// secondaries. For Takedown the defender's effects go first; PlayerEffects belongs to
			// bottom and OpponentEffects to top, as GetResult maps them.
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Offense() != null)
				{
					Skill defense = list[i].Defense();
					if (defense != null && defense.Value >= 0)
					{
						if (list[i].LeftOffence == false)
						{
							SecondaryEffectExecutor.Takedown( list[i].Defense(), list[i].PlayerEffects, list[i].OpponentEffects );
						}
						else
						{
							SecondaryEffectExecutor.Takedown( list[i].Defense(), list[i].OpponentEffects, list[i].PlayerEffects );
						}
						SecondaryEffectExecutor.DefenseTransition( list[i].Defense(), list[i].PlayerEffects, list[i].OpponentEffects );
					}
				}
			}
		}

		return list;
	}


	#region Sorting Formulas
	
	/// <summary>
	/// Orders the skills based on secondaries.
	/// </summary>
	/// <returns>The offense.</returns>
	/// <param name="offense">Offense.</param>
	private static List<SortedSkill> SortOffense( List<CombatSkill> offense )
	{
		// Attacking tiers: 0 for Critical, Combo, Feint, Transition and CleanHit; 3 for Stun,
		// Submission, Sweep, Hold and Knockout; 4 for Takedown and Standup; 2 for Default or any
		// other secondary. Lower tiers sort first, so tier-0 skills clash first and are the ones
		// PreCombatEffects handles.
		List<SortedSkill> raw = new List<SortedSkill>();

		for (int i = 0; i < offense.Count; i++)
		{
			if (offense[i].Skill.Secondary.Attribute != SecondaryType.Default)
			{
				switch (offense[i].Skill.Secondary.Attribute)
				{
					case SecondaryType.Critical:
						raw.Add( new SortedSkill( 0, offense[i] ) );
						break;
					case SecondaryType.Combo:
						raw.Add( new SortedSkill( 0, offense[i] ) );
						break;
					case SecondaryType.Feint:
						raw.Add( new SortedSkill( 0, offense[i] ) );
						break;
					case SecondaryType.Transition:
						raw.Add( new SortedSkill( 0, offense[i] ) );
						break;
					case SecondaryType.CleanHit:
						raw.Add( new SortedSkill( 0, offense[i] ) );
						break;

					case SecondaryType.Stun:
						raw.Add( new SortedSkill( 3, offense[i] ) );
						break;
					case SecondaryType.Submission:
						raw.Add( new SortedSkill( 3, offense[i] ) );
						break;
					case SecondaryType.Sweep:
						raw.Add( new SortedSkill( 3, offense[i] ) );
						break;
					case SecondaryType.Hold:
						raw.Add( new SortedSkill( 3, offense[i] ) );
						break;
					case SecondaryType.Knockout:
						raw.Add( new SortedSkill( 3, offense[i] ) );
						break;

					case SecondaryType.Takedown:
						raw.Add( new SortedSkill( 4, offense[i] ) );
						break;
					case SecondaryType.Standup:
						raw.Add( new SortedSkill( 4, offense[i] ) );
						break;

					default:
						raw.Add( new SortedSkill( 2, offense[i] ) );
						break;
				}
			}
			else
			{
				raw.Add( new SortedSkill( 2, offense[i] ) );
			}
		}

		return SortOrderedList(raw);
	}

	/// <summary>
	/// Sorts defenses based on secondaries.
	/// </summary>
	/// <returns>The defense.</returns>
	/// <param name="defense">Defense.</param>
	private static List<SortedSkill> SortDefense( List<CombatSkill> defense )
	{
		// Defence tiers: 0 for Feint; 1 for Evade, Harden and Hold; 3 for Counter, Sweep and
		// DefenseTransition; 4 for Takedown and Standup; 2 otherwise. Tier 1 exists only here.
		// FindDefense takes matches in this order, so a lower-tier defence meets an offence first
		// unless a multi-target defence is found.
		List<SortedSkill> raw = new List<SortedSkill>();

		for (int i = 0; i < defense.Count; i++)
		{
			if (defense[i].Skill.Secondary.Attribute != SecondaryType.Default)
			{
				switch (defense[i].Skill.Secondary.Attribute)
				{
					case SecondaryType.Feint:
						raw.Add( new SortedSkill( 0, defense[i] ) );
						break;
					
					case SecondaryType.Evade:
						raw.Add( new SortedSkill( 1, defense[i] ) );
						break;
					case SecondaryType.Harden:
						raw.Add( new SortedSkill( 1, defense[i] ) );
						break;
					case SecondaryType.Hold:
						raw.Add( new SortedSkill( 1, defense[i] ) );
						break;
					

					case SecondaryType.Counter:
						raw.Add( new SortedSkill( 3, defense[i] ) );
						break;
					case SecondaryType.Sweep:
						raw.Add( new SortedSkill( 3, defense[i] ) );
						break;
					case SecondaryType.DefenseTransition:
						raw.Add( new SortedSkill( 3, defense[i] ) );
						break;

					case SecondaryType.Takedown:
						raw.Add( new SortedSkill( 4, defense[i] ) );
						break;
					case SecondaryType.Standup:
						raw.Add( new SortedSkill( 4, defense[i] ) );
						break;

					default:
						raw.Add( new SortedSkill( 2, defense[i] ) );
						break;
				}
			}
			else
			{
				raw.Add( new SortedSkill( 2, defense[i] ) );
			}
		}
		return SortOrderedList(raw);
	}

	/// <summary>
	/// Sorts in place by ascending Order and hands back the same list, so callers that assign the
	/// result just keep the same reference.
	/// </summary>
	private static List<SortedSkill> SortOrderedList( List<SortedSkill> sorter )
	{
		sorter.Sort( ( x, y ) => x.Order.CompareTo( y.Order ) );
		return sorter;
	}
	
	#endregion

	private static CruncherResult GetResult()
	{
		// Mutates the holder lists. The offence is paired through FindDefense, which can return
		// null even while defences remain, and then the offence lands unopposed. With no offence
		// left, the first defence runs alone. Both lists being empty never reaches here, because
		// GetResults loops only while at least one list is non-empty.
		CruncherResult result = new CruncherResult();

		// Go through the remaining lists and select the ones to crunch. If no defense, pass-through

		result.LeftOffence = _Holder.BottomOffense;

		SortedSkill Offense = null;
		SortedSkill Defense = null;

		if (_Holder.GetOffense().Count > 0)
		{
			Offense = _Holder.GetOffense()[0];
			Defense = _Holder.FindDefense( Offense );
		}
		else if (_Holder.GetDefense().Count > 0)
		{
			Defense = _Holder.GetDefense()[0];
		}

		int offenseDamage = 0;
		
		// effects1 always belongs to the attacking side and effects2 to the defending side;
		// PlayerEffects is bottom's and OpponentEffects is top's.
		ResultEffects effects1;
		ResultEffects effects2;
		
		if (_Holder.BottomOffense == true)
		{
			effects1 = result.PlayerEffects;
			effects2 = result.OpponentEffects;
		}
		else
		{
			effects1 = result.OpponentEffects;
			effects2 = result.PlayerEffects;
		}

		// Apply first skill and secondaries
		ApplySecondary(Offense, effects1, effects2);

		// The offence secondary is applied before the defence's, so an offence Transition acts
		// before a defensive Evade looks at the offence list. With no clash, offenseDamage is the
		// offence's full Value, and the offence's position is set, flipped for the defender.
		if (Offense != null)
		{
			offenseDamage = Offense.Item.Skill.Value;
			if (Offense != null)
			{
				CagePosition position = Offense.Item.Skill.Move.Position;
				effects1.SetPosition( position );
				effects2.SetPosition( position.FlipPosition() );
			}
		}
		
		if (Defense != null)
		{
			// Read before the clash lowers the defence, so this records the value the defence
			// entered with; it is 0 when the offence is unopposed.
			result.DefenseValue = Defense.Item.Skill.Value;
		}
		else
		{
			result.DefenseValue = 0;
		}
		

		// A defensive Evade receives the whole current offence list, which still includes the
		// offence being resolved.
		ApplySecondary(Defense, effects2, effects1);
		
		if (Defense != null && Offense != null)
		{
			// But before clash resolution apply counters where necessary
			if (Offense.Item.Skill.Value <= Defense.Item.Skill.Value)
			{
				if (Defense.Item.Skill.HasSecondary( SecondaryType.Counter ))
				{
					if (result.LeftOffence)
					{
						SecondaryEffectExecutor.Counter( Defense.Item.Skill, result.PlayerEffects );
						result.BottomDamage += result.PlayerEffects.Counter;
					}
					else
					{
						SecondaryEffectExecutor.Counter( Defense.Item.Skill, result.OpponentEffects );
						result.TopDamage += result.OpponentEffects.Counter;
					}
				}
				else if (Defense.Item.Skill.HasSecondary( SecondaryType.Sweep ))
				{
					SecondaryEffectExecutor.Sweep( Defense.Item.Skill, effects2, effects1 );
				}
			}
			
			// offenseDamage becomes the smaller value. With offence 5 against defence 3, it is 3
			// and the defender's position is set, flipped for the attacker. With 3 against 5 it is
			// again 3, but the offence's position is used. On a tie both the counter check above
			// and this branch run, so the defender's position wins.
			if (Offense.Item.Skill.Value >= Defense.Item.Skill.Value)
			{
				offenseDamage = Defense.Item.Skill.Value;
				if (Defense != null)
				{
					CagePosition position = Defense.Item.Skill.Move.Position;
					effects1.SetPosition( position.FlipPosition() );
					effects2.SetPosition( position );
				}
			}
			else
			{
				offenseDamage = Offense.Item.Skill.Value;
				if (Offense != null)
				{
					CagePosition position = Offense.Item.Skill.Move.Position;
					effects1.SetPosition( position );
					effects2.SetPosition( position.FlipPosition() );
				}
			}

		}
		
		// Clash offense
		if (Offense != null)
		{
			// The offence gets -offenseDamage as a modifier and leaves the list once its Value is
			// 0 or less. In the 5 against 3 case it gets -3 and stays in the list if Value falls
			// by that amount.
			Offense.Item.Skill.ChangeValueModifier( -offenseDamage );
			if (Offense.Item.Skill.Value <= 0)
			{
				_Holder.GetOffense().Remove( Offense );
			}
		}
		
		if (Defense != null)
		{
			// Clash Defense
			if (Offense != null)
			{
				// A Harden defence is reduced only when SecondaryEffectExecutor.Harden returns
				// true for this damage; any other defence always takes it.
				if (Defense.Item.Skill.HasSecondary( SecondaryType.Harden ))
				{
					if (SecondaryEffectExecutor.Harden(Defense.Item.Skill, offenseDamage))
					{
						Defense.Item.Skill.ChangeValueModifier( -offenseDamage );
					}
				}
				else
				{
					Defense.Item.Skill.ChangeValueModifier( -offenseDamage );
				}
			}

			// offenseDamage stays 0 whenever Offense is null, so a defence that ran without an
			// offence is always removed; that removal is what lets the GetResults loop end in that
			// case.
			if ((Offense == null && offenseDamage == 0) || Defense.Item.Skill.Value <= 0)
			{
				_Holder.GetDefense().Remove( Defense );
			}
		}
		else
		{
			// Reaching this branch means no defence matched, so Offense is non-null here. The full
			// offence value lands on the defender: BottomDamage when top attacks, TopDamage when
			// bottom attacks. The offence's Submission, Knockout, Takedown, Sweep, Stun and Hold
			// secondaries are then run against that side.
			if (!_Holder.BottomOffense)
			{
				result.BottomDamage = offenseDamage;
				// Hurt bottom
				SecondaryEffectExecutor.Submission( Offense.Item.Skill, result.OpponentEffects, offenseDamage );
				SecondaryEffectExecutor.Knockout( Offense.Item.Skill, result.OpponentEffects, offenseDamage );
				SecondaryEffectExecutor.Takedown( Offense.Item.Skill, result.OpponentEffects, result.PlayerEffects );
				SecondaryEffectExecutor.Sweep( Offense.Item.Skill, result.OpponentEffects, result.PlayerEffects );
				SecondaryEffectExecutor.Stun( Offense.Item.Skill, result.PlayerEffects );
				SecondaryEffectExecutor.Hold(Offense.Item.Skill, result.PlayerEffects);
				// The holder's body-part totals grow by the full hit and may set a weakness on the
				// defender's effects.
				_Holder.AddTargetDamage( Offense.Item.Skill, offenseDamage, result.PlayerEffects );
				// KOAvailable is set on the defender's effects, which are bottom's PlayerEffects
				// in this branch and top's OpponentEffects in the mirrored one.
				if (Offense.Item.Skill.HasActiveSecondary( SecondaryType.Knockout ) ||
				    Offense.Item.Skill.HasActiveSecondary( SecondaryType.Submission ))
				{
					// We should end the round early as the opponent has a knockout
					result.PlayerEffects.KOAvailable = true;
				}
			}
			else
			{
				result.TopDamage = offenseDamage;
				// Hurt top
				SecondaryEffectExecutor.Submission( Offense.Item.Skill, result.PlayerEffects, offenseDamage );
				SecondaryEffectExecutor.Knockout( Offense.Item.Skill, result.PlayerEffects, offenseDamage );
				SecondaryEffectExecutor.Takedown( Offense.Item.Skill, result.PlayerEffects, result.OpponentEffects );
				SecondaryEffectExecutor.Sweep( Offense.Item.Skill, result.PlayerEffects, result.OpponentEffects );
				SecondaryEffectExecutor.Stun( Offense.Item.Skill, result.OpponentEffects );
				SecondaryEffectExecutor.Hold(Offense.Item.Skill, result.OpponentEffects);
				_Holder.AddTargetDamage( Offense.Item.Skill, offenseDamage, result.OpponentEffects );
				if (Offense.Item.Skill.HasActiveSecondary( SecondaryType.Knockout ) ||
				    Offense.Item.Skill.HasActiveSecondary( SecondaryType.Submission ))
				{
					// We should end the round early as the opponent has a knockout
					result.OpponentEffects.KOAvailable = true;
				}
			}
		}

		// Reduction is the amount both skills were reduced by in this pairing, or the full hit
		// when unopposed.
		result.Reduction = offenseDamage;
		
		// Create end element
		if (_Holder.BottomOffense )
		{
			// Skills are stored by side, not by role; Offense() and Defense() on the result map
			// them back through LeftOffence.
			if (Offense != null)
			{
				result.AddBottomSkill( Offense.Item );
			}
			if (Defense != null)
			{
				result.AddTopSkill( Defense.Item );
			}
		}
		else
		{
			if (Defense != null)
			{
				result.AddBottomSkill( Defense.Item );
			}
			if (Offense != null)
			{
				result.AddTopSkill( Offense.Item );
			}
		}
		
		return result;
	}

	/// <summary>
	/// Sets SecondaryUsed before acting, so a secondary cannot fire again through this method or
	/// PreCombatEffects; only the Transition case in PreCombatEffects clears the flag. Only Evade,
	/// Overload, Stamina and Transition act here, and every other secondary is still marked used. A
	/// null skill is ignored.
	/// </summary>
	private static void ApplySecondary( SortedSkill skill, ResultEffects user, ResultEffects other )
	{
		if (skill != null && skill.Item.Skill.SecondaryUsed == false)
		{
			SecondaryEffect secondary = skill.Item.Skill.Secondary;
			skill.Item.Skill.SecondaryUsed = true;

			if (secondary.Attribute != SecondaryType.Default)
			{
				switch (secondary.Attribute)
				{
					case SecondaryType.Evade:
						// Evade is skipped when no offences remain.
						List<SortedSkill> target = _Holder.GetOffense();
						if (target.Count > 0)
						{
							//Take target secondaries at fight time. 
							SecondaryEffectExecutor.Evade( skill.Item.Skill, target );
						}
						break;

					case SecondaryType.Overload:
						SecondaryEffectExecutor.Overload( skill.Item.Skill, user );
						break;

					case SecondaryType.Stamina:
						SecondaryEffectExecutor.Stamina( skill.Item.Skill, user );
						break;

					case SecondaryType.Transition:
						SecondaryEffectExecutor.ChangePosition( skill.Item.Skill, user, other );
						break;
				}
			}
		}
	}
}

/// <summary>
/// Pairs a CombatSkill with its tier; a lower Order sorts earlier in SortOrderedList.
/// </summary>
public class SortedSkill
{
	public int Order{ get; set; }
	public CombatSkill Item{ get; set; }

	public SortedSkill( int order, CombatSkill item )
	{
		this.Order = order;
		this.Item = item;
	}
}

/// <summary>
/// Outcome of one pairing. LeftOffence true means bottom attacked. PlayerEffects holds bottom's
/// effects and OpponentEffects holds top's, while BottomDamage and TopDamage are the damage taken
/// by that side.
/// </summary>
public class CruncherResult
{
	public bool LeftOffence{ get; set; }
	public CombatSkill BottomSkill{ get; set; }
	public CombatSkill TopSkill{ get; set; }

	public int BottomDamage{ get; set; }
	public int TopDamage{ get; set; }

	public ResultEffects PlayerEffects{ get; set; }
	public ResultEffects OpponentEffects{ get; set; }

	public int Reduction{ get; set; }
	public int DefenseValue{ get; set; }
	
	public CruncherResult()
	{
		PlayerEffects = new ResultEffects();
		OpponentEffects = new ResultEffects();
	}

	public void AddBottomSkill( CombatSkill skill )
	{
		Skill s = Skill.Clone(skill.Skill);
		BottomSkill = new CombatSkill( skill.Index, s );
	}

	public void AddTopSkill( CombatSkill skill )
	{
		Skill s = Skill.Clone(skill.Skill);
		TopSkill = new CombatSkill( skill.Index, s );
	}

	public bool DamageTaken()
	{
		if (TopDamage > 0 || BottomDamage > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Offense and Defense pick BottomSkill or TopSkill through LeftOffence, and return null when
	/// that side had no skill in the pairing.
	/// </summary>
	public Skill Offense()
	{
		if (LeftOffence)
		{
			if (BottomSkill != null)
			{
				return BottomSkill.Skill;
			}
		}
		else
		{
			if (TopSkill != null)
			{
				return TopSkill.Skill;
			}
		}
		return null;
	}

	public Skill Defense()
	{
		if (LeftOffence)
		{
			if (TopSkill != null)
			{
				return TopSkill.Skill;
			}
		}
		else
		{
			if (BottomSkill != null)
			{
				return BottomSkill.Skill;
			}
		}
		return null;
	}

	/// <summary>
	/// Damage recorded against the attacking side, which GetResult fills only from counters.
	/// </summary>
	public int GetOffenseDamage()
	{
		if (LeftOffence)
		{
			return BottomDamage;
		}
		else
		{
			return TopDamage;
		}
	}

	/// <summary>
	/// Damage recorded against the defending side, which GetResult fills only from an unopposed
	/// hit.
	/// </summary>
	public int GetDefenseDamage()
	{
		if (LeftOffence)
		{
			return TopDamage;
		}
		else
		{
			return BottomDamage;
		}
	}

	public bool KOAvailable()
	{
		if (PlayerEffects.KOAvailable || OpponentEffects.KOAvailable)
		{
			return true;
		}

		return false;
	}
}

/// <summary>
/// Round state reached through Cruncher._Holder: which side attacks, both ordered skill lists and
/// the running body-part damage.
/// </summary>
public class CruncherHolder
{
	public bool BottomOffense{ get; set; }
	public ResultEffects BottomEffects{ get; set; }
	public ResultEffects TopEffects{ get; set; }
	public List<SortedSkill> BottomOrdered{ get; set; }
	public List<SortedSkill> TopOrdered{ get; set; }

	/// <summary>
	/// Totals are kept per body part, not per fighter, and only grow until the holder is replaced.
	/// </summary>
	public int HeadDamage{ get; private set; }

	public int TorsoDamage{ get; private set; }

	public int LegDamage{ get; private set; }

	public const int WeaknessTrigger = 7;
	
	/// <summary>
	/// Adds the whole value to each body part the skill targets; reaching WeaknessTrigger flags a
	/// weakness on the given effects. Example: head hits of 4 then 3 bring HeadDamage to 7, so the
	/// second hit sets head weakness, and every later head hit sets it again.
	/// </summary>
	public void AddTargetDamage( Skill skill, int value, ResultEffects effects )
	{
		if (skill.HasTarget( BodyPart.Head ))
		{
			HeadDamage += value;
			
			if (HeadDamage >= WeaknessTrigger)
			{
				effects.SetWeakness( BodyPart.Head, true );
			}
		}
		if (skill.HasTarget( BodyPart.Torso ))
		{
			TorsoDamage += value;
			
			if (TorsoDamage >= WeaknessTrigger)
			{
				effects.SetWeakness( BodyPart.Torso, true );
			}
		}
		if (skill.HasTarget( BodyPart.Leg ))
		{
			LegDamage += value;
			
			if (LegDamage >= WeaknessTrigger)
			{
				effects.SetWeakness( BodyPart.Leg, true );
			}
		}
	}

	/// <summary>
	/// Both getters pick lists through BottomOffense, so it must be set before they are used.
	/// </summary>
	public List<SortedSkill> GetOffense()
	{
		if (BottomOffense)
		{
			return BottomOrdered;
		}
		return TopOrdered;
	}

	public List<SortedSkill> GetDefense()
	{
		if (BottomOffense)
		{
			return TopOrdered;
		}
		else
		{
			return BottomOrdered;
		}
	}

	/// <summary>
	/// Finds the first defense that can influence the offence used. Is linear searching Tier 1 type defences.
	/// </summary>
	/// <returns>The first defense.</returns>
	/// <param name="offense">Offense.</param>
	public SortedSkill FindDefense( SortedSkill offense )
	{
		// Collects every defence that shares at least one target with the offence, in list order;
		// one sharing two targets is added twice, which does not change the pick. A defence with
		// more than one target is preferred, then the first match; null means no match, which
		// GetResult treats as an unopposed hit.
		List<SortedSkill> d = GetDefense();
		
		List<SortedSkill> list = new List<SortedSkill>();
		for (int j = 0; j < d.Count; j++)
		{
			for (int i = 0; i < offense.Item.Skill.Move.Targets.Count; i++)
			{
				if (d[j].Item.Skill.HasTarget( offense.Item.Skill.Move.Targets[i] ))
				{
					list.Add( d[j] );
				}
			}
		}

		if (list.Count > 0)
		{
			SortedSkill skill = list.Find( r => r.Item.Skill.Move.Targets.Count > 1 );
			if (skill != null)
			{
				return skill;
			}
			return list[0];
		}
		return null;
	}

	/// <summary>
	/// Fires secondaries only for skills whose Order equals order and whose secondary is unused.
	/// The loop re-reads list.Count, so skills appended by Combo are visited too if they carry that
	/// order and an unused secondary.
	/// </summary>
	public List<SortedSkill> PreCombatEffects( List<SortedSkill> list, int order )
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Order == order)
			{
				if (list[i].Item.Skill.SecondaryUsed == false)
				{
					list[i].Item.Skill.SecondaryUsed = true;
					SecondaryEffect secondary = list[i].Item.Skill.Secondary;
					switch (secondary.Attribute)
					{
						// Critical - does not change
						case SecondaryType.Critical:
							SecondaryEffectExecutor.Critical( list[i] );
							break;
						// Combo - adds a new one to the end of the list before crunching on next loop
						case SecondaryType.Combo:
							list.AddRange( SecondaryEffectExecutor.Combo( list[i] ) );
							break;
						// Transition - removes the secondary to stop multiloop on transitions
						case SecondaryType.Transition:
							// Clearing the flag again leaves ApplySecondary free to run this
							// skill's Transition during the clash, unless Transition changes the
							// flag.
							list[i].Item.Skill.SecondaryUsed = false;
							SecondaryEffectExecutor.Transition( list, list[i] );
							break;
						// Original feint - no change to the value
						case SecondaryType.Feint:
							SecondaryEffectExecutor.Feint( list[i] );
							break;
						// Hardened - does not change
						case SecondaryType.Harden:
							SecondaryEffectExecutor.Harden( list[i] );
							break;
						// Clean hit - if no clash, becomes 1 + default
						case SecondaryType.CleanHit:
							// FindDefense always searches the defending list, whichever list is
							// being processed, so CleanHit applies only when no defence currently
							// shares a target with this skill.
							if (FindDefense( list[i] ) == null)
							{
								SecondaryEffectExecutor.CleanHit( list[i] );
							}
							break;
					}
				}
			}
		}
		return list;
	}
}
