/*
 * Measures sponsor task progress from a SponsorTracker. It filters by location first. Then,
 * depending on the task type, it returns a success flag and a count taken from the combat stamp,
 * the training session or the fighter's state. Belt, ItemsOwned and TrainingStars report current
 * totals and pass true as a third argument.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[System.Serializable]
public class SponsorTaskRequirement : Requirement
{
	#region Fields

	[SerializeField]
	private List<GameLocation> m_Locations;

	[SerializeField]
	private SponsorType m_Type;

	[SerializeField]
	private SecondaryType m_Secondary;

	[SerializeField]
	private Discipline m_Discipline;

	[SerializeField]
	private DisciplineBelt m_Belt;

	#endregion

	#region Methods

	public string TestMessage ()
	{
		// Names the type, then the first set value among secondary, discipline and belt, falling
		// back to Max. The locations follow, run together with no separator.
		var message = m_Type.ToString() + " ";

		if ( m_Secondary != SecondaryType.None )
		{
			message += m_Secondary;
		}
		else if ( m_Discipline != Discipline.Basic )
		{
			message += m_Discipline;
		}
		else if ( m_Belt != DisciplineBelt.None )
		{
			message += m_Belt;
		}
		else
		{
			message += Max;
		}

		message += " in ";

		m_Locations.ForEach( l =>
			{
				message += l;
				return;
			});

		return message;
	}

	public override RequirementStatus Update ( object tracker )
	{
		var combat = tracker as SponsorTracker;

		if ( combat != null )
		{
			// A list holding GameLocation.None accepts any location. This check runs before every
			// task type, including the ones read from fighter state.
			if ( !m_Locations.Contains( GameLocation.None ) && !m_Locations.Contains( combat.Location ) )
			{
				return new RequirementStatus ( false, 0d );
			}

			var fail = new RequirementStatus (false, 0d);

			switch ( m_Type )
			{
				case SponsorType.Win:
				{
					// A win counts 1 when Won is non-zero. A missing stamp fails every stamp-based
					// type.
					if ( combat.Stamp != null )
						return new RequirementStatus ( combat.Stamp.Won != 0, 1d);
					return fail;
				}

				case SponsorType.Damage:
				{
					if ( combat.Stamp != null )
						return new RequirementStatus(true, combat.Stamp.StatsBySecondaries.GetStats( SecondaryInfoType.DamageDealt, SecondaryType.None ));
					return fail;
				}

				case SponsorType.Block:
				{
					if ( combat.Stamp != null )
						return new RequirementStatus(true, combat.Stamp.StatsBySecondaries.GetStats( SecondaryInfoType.DamageDefended, SecondaryType.None ));
					return fail;
				}
			
				case SponsorType.Secondary:
				{
					if ( combat.Stamp != null )
						return new RequirementStatus(true, combat.Stamp.StatsBySecondaries.GetStats(SecondaryInfoType.SecondaryTriggered, SecondaryType.None));
					return fail;
				}
			
				case SponsorType.Discipline:
				{
					if ( combat.Stamp != null )
					{
						// Counts used skills whose move belongs to the required discipline.
						var skills = combat.Stamp.StatsBySecondaries.GetUsedSkills ( SecondaryType.None ).FindAll( s => s.Move.Discipline == m_Discipline);
						return new RequirementStatus(true, skills.Count);
					}
					return fail;
				}

				case SponsorType.Belt:
				{
					// Counts disciplines whose belt is at or above the required one in enum order:
					// belts valued 2, 4 and 1 against a required 2 give a count of 2.
					var disciplines = Singleton<Data>.Instance.Training.Disciplines.Extract( d => d.Type );
					var belts = disciplines.Extract ( d => GameState.Fighter.Training.GetBelt(d) );

					var count = 0;

					foreach ( var belt in belts )
					{
						if ( ( int )belt >= ( int )m_Belt )
						{
							count++;
						}
					}

					return new RequirementStatus(true, count, true);
				}

				case SponsorType.TrainingSession:
				{
					// Counts 1 only when the tracker carries a session.
					if ( combat.Session != null )
					{
						return new RequirementStatus(true, 1);
					}
					return new RequirementStatus(false, 0);
				}

				case SponsorType.ItemsOwned:
				{
					var count = GameState.Fighter.Inventory.EquipmentCount;
					return new RequirementStatus(true, count, true);
				}

				case SponsorType.TrainingStars:
				{
					var count = GameState.Fighter.Training.GetStarCounts(3);
					return new RequirementStatus(true, count, true);
				}
			}
			// Sponsor types not handled above fail.
			return fail;
		}

		return new RequirementStatus(false, 0d);
	}

	#endregion
}
