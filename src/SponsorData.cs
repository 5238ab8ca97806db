/*
 * Holds all sponsors with their product and task requirements, links them on enable, and picks
 * sponsors for the fighter. Active sponsors come from the ids in GameState's sponsor state, and
 * UpdateActive passes a tracker to each of them. GetNewSponsor filters the full list by active and
 * recent ids, by level and by per-type limits. Rewards are linked separately through LinkRewards.
 */
using System.Collections.Generic;
using UnityEngine;

public class SponsorData : ScriptableObject
{
	#region Fields

	[SerializeField]
	private List<SponsorProductRequirement> m_ProductRequirements;

	[SerializeField]
	private List<SponsorTaskRequirement> m_TaskRequirements;

	[SerializeField]
	private List<Sponsor> m_Sponsors;

	#endregion

	#region Unity Messages

	private void OnEnable ()
	{
		m_Sponsors.ForEach ( s =>
			{
				s.LinkProductRequirement ( m_ProductRequirements );
				s.LinkTaskRequirement ( m_TaskRequirements );
			} );
	}

	#endregion

	#region Methods

	public Sponsor GetSponsor ( string id )
	{
		return m_Sponsors.FindById ( id );
	}

	/// <summary>
	/// Keeps one entry per id, in order, holding whatever GetSponsor returns, without filtering.
	/// </summary>
	public List<Sponsor> GetSponsors ( List<string> ids )
	{
		var sponsors = new List<Sponsor> ();

		for ( var i = 0; i < ids.Count; i++ )
		{
			sponsors.Add ( GetSponsor ( ids[i] ) );
		}

		return sponsors;
	}

	public List<Sponsor> GetSponsors ( List<SponsorState> states )
	{
		var ids = states.Extract ( s => s.Id );
		return GetSponsors ( ids );
	}

	public List<Sponsor> GetActive ()
	{
		var states = GameState.Fighter.Sponsors.Active;
		var active = new List<Sponsor> ();

		// States whose id matches no sponsor are skipped.
		for ( var i = 0; i < states.Count; i++ )
		{
			var sponsor = GetSponsor ( states[i].Id );

			if ( sponsor != null )
			{
				active.Add ( sponsor );
			}
		}

		return active;
	}

	public void UpdateActive ( object obj )
	{
		var active = GetActive ();

		for ( var i = 0; i < active.Count; i++ )
		{
			active[i].UpdateRequirement ( obj );
		}
	}

	public Sponsor GetNewSponsor ()
	{
		var active = GetActive ();
		var stateIds = GameState.Fighter.Sponsors.GetActiveAndRecentIds ();

		var level = GameState.Fighter.State.Level;
		var potential = new List<Sponsor> ( m_Sponsors );

		// Active and recent sponsors are removed first, then those outside the fighter's level
		// range.
		potential.RemoveAll ( sp => stateIds.Exists ( id => id == sp.Id ) );
		potential.RemoveAll ( sp => sp.IsInLevelRange ( level ) == false );

		// A remaining tutorial sponsor is returned ahead of every other rule.
		var tutorial = potential.Find ( s => s.IsTutorial == true );
		if ( tutorial != null )
			return tutorial;

		var hasElite = active.Find ( s => s.IsElite == true );
		if ( hasElite != null )
		{
			potential.RemoveAll ( sp => sp.IsElite == true );
		}

		// Training, Secondary, Discipline and Brand are each capped at two active sponsors. With
		// two Training sponsors active, every Training candidate is removed.
		var training = active.FindAll ( s => s.Type == QuestType.Training );

		if ( training.Count >= 2 )
		{
			potential.RemoveAll ( sp => sp.Type == QuestType.Training );
		}


		var secondary = active.FindAll ( s => s.Type == QuestType.Secondary );
		if ( secondary.Count >= 2 )
		{
			potential.RemoveAll ( sp => sp.Type == QuestType.Secondary );
		}

		var disc = active.FindAll ( s => s.Type == QuestType.Discipline );
		if ( disc.Count >= 2 )
		{
			potential.RemoveAll ( sp => sp.Type == QuestType.Discipline );
		}

		var brand = active.FindAll ( s => s.Type == QuestType.Brand );
		if ( brand.Count >= 2 )
		{
			potential.RemoveAll ( sp => sp.Type == QuestType.Brand );
		}

		// If no candidate is left and the recent list is not empty, the recent list is cleared and
		// the search runs again, so recent sponsors can be offered once more. Otherwise the result
		// is null.
		if ( potential.Count == 0 )
		{
			if ( GameState.Fighter.Sponsors.Recent.Count > 0 )
			{
				GameState.Fighter.Sponsors.EmptyRecent();
				return GetNewSponsor();
			}

			return null;
		}
		
		return potential.GetRandom ();
	}

	/// <summary>
	/// Must run before any sponsor's Claim, because OnEnable links only requirements.
	/// </summary>
	public void LinkRewards ( List<Reward> rewards )
	{
		m_Sponsors.ForEach ( obj =>
			{
				obj.LinkReward ( rewards );
			} );
	}

	#endregion
}
