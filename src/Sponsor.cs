/*
 * Defines a sponsor quest loaded as data: a level range, a type, flags, and the ids of its
 * requirements and rewards. After loading, SponsorData links those ids to requirement and reward
 * objects. UpdateRequirement then feeds progress into the fighter's sponsor state, and Claim
 * awards the linked rewards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Sponsor : GameData
{
	#region Fields

	[SerializeField]
	private string m_ProductRequirementId;

	[SerializeField]
	private string m_TaskRequirementId;

	[SerializeField]
	private int m_MinLevel, m_MaxLevel;

	[SerializeField]
	private List<string> m_RewardIds;

	[SerializeField]
	private bool m_IsTutorial, m_IsElite;

	[SerializeField]
	private QuestType m_Type;

	#endregion

	#region Properties

	public SponsorProductRequirement ProductRequirement { get; private set; }

	public SponsorTaskRequirement TaskRequirement { get; private set; }

	public List<Reward> Rewards { get; private set; }

	public int MinLevel { get { return m_MinLevel; } }

	public int MaxLevel { get { return m_MaxLevel; } }

	public bool IsTutorial { get { return m_IsTutorial; } }

	public bool IsElite { get { return m_IsElite; } }

	public QuestType Type { get { return m_Type; } }

	#endregion

	#region Methods

	/// <summary>
	/// Inclusive at both ends: a range of 5 to 10 accepts 10 and rejects 11.
	/// </summary>
	public bool IsInLevelRange ( int level )
	{
		return level >= m_MinLevel && level <= m_MaxLevel;
	}

	public void UpdateRequirement ( object obj )
	{
		if ( obj == null )
		{
			Debug.LogError ( "Sponsor obj = null : " + m_Id );
		}

		if ( TaskRequirement == null )
		{
			Debug.LogError ( "Sponsor Task = null : " + m_Id );
		}

		var max = TaskRequirement.Max;

		// When linked, the product requirement gates progress: if it fails, the task requirement
		// is not evaluated at all.
		if ( ProductRequirement != null )
		{
			if ( ProductRequirement.Update ( obj ).Success == false )
			{
				return;
			}
		}

		var status = TaskRequirement.Update ( obj );
		
		if ( status.Success )
		{
			// Set results replace the stored progress through SetRequirements, and other results
			// go through UpdateRequirements. Both calls receive the count and the task's Max.
			if ( status.Set == false )
			{
				GameState.Fighter.Sponsors.UpdateRequirements ( Id, status.Count, max );
			}
			else
			{
				GameState.Fighter.Sponsors.SetRequirements ( Id, status.Count, max );
			}
		}
	}

	public void LinkProductRequirement ( List<SponsorProductRequirement> requirements )
	{
		// An empty id means no product requirement, which leaves ProductRequirement null and skips
		// that gate in UpdateRequirement.
		if ( m_ProductRequirementId != string.Empty )
		{
			var r = requirements.FindById ( m_ProductRequirementId );
			
			if ( r != null )
			{
				ProductRequirement = r;
			}
			else
			{ 
				Debug.LogError ( "Missing Requirement for sponsor : " + m_ProductRequirementId );
			}
		}
	}

	public void LinkTaskRequirement ( List<SponsorTaskRequirement> requirements )
	{
		var r = requirements.FindById ( m_TaskRequirementId );

		if ( r != null )
		{
			TaskRequirement = r;
		}
		else
		{
			Debug.LogError ( "Missing Requirement for sponsor : " + m_TaskRequirementId );
		}
	}

	public void LinkReward ( List<Reward> rewards )
	{
		// Rewards is rebuilt on each call; unknown ids are logged and skipped.
		Rewards = new List<Reward> ();

		for ( var i = 0; i < m_RewardIds.Count; i++ )
		{
			var reward = rewards.FindById ( m_RewardIds[i] );

			if ( reward != null )
			{
				Rewards.Add ( reward );
			}
			else
			{
				Debug.LogError ( "Missing reward : " + m_RewardIds[i] );
			}
		}
	}

	/// <summary>
	/// Rewards stays null until LinkReward has run.
	/// </summary>
	public void Claim ()
	{
		Rewards.ForEach ( r =>
			{
				r.Award();
				return;
			} );
	}

	#endregion
}
