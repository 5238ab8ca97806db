/*
 * Loads the skill list and its extra move info as a ScriptableObject. On enable it also builds a
 * second set of skill clones, raised to max level and indexed by discipline. Lookups by
 * discipline, by id list and for starting skills read these clones. GetSkill and
 * GetSkillsExceptBasic read the original skills.
 */
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Bundles;
using UnityEngine;

[System.Serializable]
public class SkillData : ScriptableObject
{

	#region Fields

	[SerializeField]
	private List<Skill> m_Skills;

	[SerializeField]
	private List<ExtraMoveInfo> m_MoveInfo;

	private Dictionary<Discipline, List<Skill>> m_Disciplines;

	private List<Skill> m_CloneSkills;

	#endregion

	#region Properties

	public List<Skill> AllSkills
	{
		get { return m_Skills.Clone (); }
	}

	#endregion

	#region Unity Messages

	private void OnEnable ()
	{
		// Move info is assigned before cloning, so the clones are made from skills that already
		// carry it.
		for ( var i = 0; i < m_Skills.Count; i++ )
		{
			m_Skills[i].AssignMoveInfo ( m_MoveInfo );
		}

		m_CloneSkills = m_Skills.Extract ( s => Skill.Clone ( s ) );
		m_Disciplines = new Dictionary<Discipline, List<Skill>> ();

		var disciplines = Utilities.GetValues<Discipline> ();

		// Every value from GetValues gets a list first, so a discipline with no skills still
		// returns an empty list.
		for ( var i = 0; i < disciplines.Count; i++ )
		{
			m_Disciplines.Add ( disciplines[i], new List<Skill> () );
		}

		for ( var i = 0; i < m_CloneSkills.Count; i++ )
		{
			Move move = m_CloneSkills[i].Move;
			m_CloneSkills[i].SetToMaxLevel ();
			m_Disciplines[move.Discipline].Add ( m_CloneSkills[i] );
		}
	}

	#endregion

	#region Methods

	public List<Skill> GetSkills ( Discipline discipline )
	{
		// Basic is answered with every non-Basic original skill, not with the Basic bucket.
		if ( discipline == Discipline.Basic )
			return GetSkillsExceptBasic ();

		if ( m_Disciplines.ContainsKey ( discipline ) == false )
		{
			Debug.LogError ( "Accessing discipline that doesn't exist - " + discipline );
			return null;
		}

		return m_Disciplines[discipline].Clone ();
	}

	public List<Skill> GetSkills ( Discipline discipline, Category category )
	{
		var skills = GetSkills ( discipline );

		if ( category == Category.None )
			return skills;

		return skills.FindAll ( s => s.Move.Category == category );
	}

	public List<Skill> GetSkillsExceptBasic ()
	{
		return m_Skills.FindAll ( s => s.Move.Discipline != Discipline.Basic );
	}

	/// <summary>
	/// Returns matches only from the first discipline bucket that has any, and ignores later
	/// buckets; returns null when no id matches.
	/// </summary>
	public List<Skill> FindSkills ( List<string> ids )
	{
		foreach ( var key in m_Disciplines.Keys )
		{
			var results = m_Disciplines[key].FindAll ( obj => ids.Contains ( obj.Move.Id ) ).ToList ();

			if ( results.Count != 0 )
				return results;
		}

		return null;
	}

	public Skill GetSkill ( string id )
	{
		return m_Skills.FindById ( id );
	}

	public List<Skill> FindAllSkills ( List<string> ids )
	{
		return ids.Extract ( id => m_CloneSkills.FindById ( id ) );
	}

	public List<Skill> GetStarting ( Discipline discipline )
	{
		// Distinct drops repeated entries before the list is built.
		return GetSkills ( discipline ).FindAll ( s => s.MoveInfo.IsStarting ).Distinct().ToList();
	}


	public List<Skill> GetStarting ( List<Discipline> disciplines )
	{
		return disciplines.Extract ( d => GetStarting ( d ) ).Flatten ();
	}

	#endregion
}
