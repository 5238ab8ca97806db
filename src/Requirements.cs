/*
 * Two requirement kinds turn a tracker object into a RequirementStatus of success and count.
 * CombatRequirement reads a MatchStamp, and all of its configured conditions must hold for
 * success, while count adds up the measured value of each configured condition.
 * TrainingRequirement reads a TrainingSession plus the training and fighter state, and any one
 * condition that is met sets success. Achievement.UpdateRequirement raises progress by the count
 * only when success is true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A condition is checked only when it is configured: a flag set true, an int above zero, or a
/// SecondaryType or BodyPart other than None.
/// </summary>
[Serializable]
public class CombatRequirement : Requirement
{
    [ SerializeField ] private bool m_PerformKo;
    [ SerializeField ] private bool m_PerformSub;
    [ SerializeField ] private bool m_DefendKo;
    [ SerializeField ] private bool m_DefendSub;
    [ SerializeField ] private bool m_Win;
    [ SerializeField ] private bool m_Lose;
    [ SerializeField ] private int m_RoundNumber;
    [ SerializeField ] private int m_DealTotalDamage;
    [ SerializeField ] private int m_DefendTotalDamage;
    [ SerializeField ] private int m_DealDamageOneHit;
    [ SerializeField ] private int m_TakeDamageOneHit;
    [ SerializeField ] private SecondaryType m_PerformSecondary;
    [ SerializeField ] private SecondaryType m_DefendSecondary;
    [ SerializeField ] private int m_BlockHits;
    [ SerializeField ] private int m_DealHits;
    [ SerializeField ] private BodyPart m_CauseWeakness;
    /// <summary>
    /// A list that holds GameLocation.None matches every location. Otherwise the stamp's location
    /// must be in the list, so an empty list fails every match.
    /// </summary>
    [SerializeField] private List< GameLocation > m_Location;

    public CombatRequirement() {}

    /// <summary>
    /// Success starts true and can only be cleared. A null tracker, or one that is not a
    /// MatchStamp, gives (false, 0).
    /// </summary>
    public override RequirementStatus Update( object tracker )
    {
        bool success = true;
        int count = 0;

        if ( tracker != null )
        {
            MatchStamp stamp = tracker as MatchStamp;

            if ( stamp != null )
            {
                FighterStamp playerStamp = stamp.PlayerStamp;
                FighterStamp oppStamp = stamp.OpponentStamp;

                // Won works as a counter, so zero means the player did not win.
                if ( m_Win && playerStamp.Won == 0 )
                {
                    success = false;
                }

                if ( m_Lose && playerStamp.Won > 0 )
                {
                    success = false;
                }

                // The count of recorded rounds must equal the setting. For example, 2 passes only
                // if the stamp holds exactly two rounds.
                if ( m_RoundNumber > 0 && m_RoundNumber != stamp.Rounds.Count )
                {
                    success = false;
                }

                // The measured total goes into count even when it is below the threshold. For
                // example, with a threshold of 100 and 60 damage dealt, count gains 60 and success
                // becomes false.
                if ( m_DealTotalDamage > 0 )
                {
                    count += playerStamp.StatsBySecondaries.GetStats( SecondaryInfoType.DamageDealt, SecondaryType.None );

                    if ( playerStamp.StatsBySecondaries.GetStats( SecondaryInfoType.DamageDealt, SecondaryType.None ) < m_DealTotalDamage )
                    {
                        success = false;
                    }
                }

                if ( m_DefendTotalDamage > 0 )
                {
                    count += playerStamp.StatsBySecondaries.GetStats( SecondaryInfoType.DamageDefended, SecondaryType.None );

                    if ( playerStamp.StatsBySecondaries.GetStats( SecondaryInfoType.DamageDefended, SecondaryType.None ) < m_DefendTotalDamage )
                    {
                        success = false;
                    }
                }

                if ( m_PerformKo )
                {
                    count += playerStamp.KoPerformed;

                    if ( playerStamp.KoPerformed == 0 )
                    {
                        success = false;
                    }
                }

                if ( m_PerformSub )
                {
                    count += playerStamp.SubmissionPerformed;

                    if ( playerStamp.SubmissionPerformed == 0 )
                    {
                        success = false;
                    }
                }

                if ( m_DefendKo )
                {
                    count += playerStamp.KoDefended;

                    if ( playerStamp.KoDefended == 0 )
                    {
                        success = false;
                    }
                }

                if ( m_DefendSub )
                {
                    count += playerStamp.SubmissionDefended;

                    if ( playerStamp.SubmissionDefended == 0 )
                    {
                        success = false;
                    }
                }

                if ( m_DealDamageOneHit > 0 )
                {
                    count += playerStamp.BiggestHit;

                    if ( playerStamp.BiggestHit < m_DealDamageOneHit )
                    {
                        success = false;
                    }
                }

                // This reads the opponent's stamp, so it measures the biggest hit the player took.
                if ( m_TakeDamageOneHit > 0 )
                {
                    count += oppStamp.BiggestHit;

                    if ( oppStamp.BiggestHit < m_TakeDamageOneHit )
                    {
                        success = false;
                    }
                }

                // Blocked and landed moves come from the per-turn stamp values and are compared
                // against their thresholds the same way as damage.
                if ( m_BlockHits > 0 )
                {
                    count += playerStamp.MovesBlockedInTurn;

                    if ( playerStamp.MovesBlockedInTurn < m_BlockHits )
                    {
                        success = false;
                    }
                }

                if ( m_DealHits > 0 )
                {
                    count += playerStamp.MovesLandedInTurn;

                    if ( playerStamp.MovesLandedInTurn < m_DealHits )
                    {
                        success = false;
                    }
                }

                // A missing key and a zero entry both fail. Only a present entry adds to count.
                if ( m_CauseWeakness != BodyPart.None )
                {
                    if ( oppStamp.Weaknesses.ContainsKey( m_CauseWeakness ) )
                    {
                        count += oppStamp.Weaknesses[ m_CauseWeakness ];
                        if ( oppStamp.Weaknesses[ m_CauseWeakness ] == 0 )
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }

                // The secondary must appear in the triggered stats with a nonzero value.
                if ( m_PerformSecondary != SecondaryType.None )
                {
                    if ( playerStamp.StatsBySecondaries.ExistsInStats( SecondaryInfoType.SecondaryTriggered, m_PerformSecondary ) )
                    {
                        count += playerStamp.StatsBySecondaries.GetStats( SecondaryInfoType.SecondaryTriggered, m_PerformSecondary );

                        if ( playerStamp.StatsBySecondaries.GetStats( SecondaryInfoType.SecondaryTriggered, m_PerformSecondary ) == 0 )
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }

                // Defence of a secondary is measured by the DamageBlocked stats for that type.
                if ( m_DefendSecondary != SecondaryType.None )
                {
                    if ( playerStamp.StatsBySecondaries.ExistsInStats( SecondaryInfoType.DamageBlocked, m_DefendSecondary ) )
                    {
                        count += playerStamp.StatsBySecondaries.GetStats( SecondaryInfoType.DamageBlocked, m_DefendSecondary );

                        if ( playerStamp.StatsBySecondaries.GetStats( SecondaryInfoType.DamageBlocked, m_DefendSecondary ) == 0 )
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }


                if ( !m_Location.Contains( GameLocation.None ) && !m_Location.Contains( stamp.Location ) )
                {
                    success = false;
                }


                // A requirement that measures nothing, such as win only, would give a count of 0.
                // It is raised to 1, so a success still advances progress by one.
                if ( count == 0 ) { count = 1; }

                return new RequirementStatus( success, count );
            }
            
        }

        return new RequirementStatus( false, 0 );
    }
}

/// <summary>
/// Success starts false and is never cleared, so any one met condition is enough. Each condition
/// adds to count independently.
/// </summary>
[Serializable]
public class TrainingRequirement : Requirement
{
    [ SerializeField ] private bool m_Stars;
    [ SerializeField ] private int m_StarsValue;
    [ SerializeField ] private bool m_Points;
    [ SerializeField ] private int m_PointsValue;
    [ SerializeField ] private DisciplineBelt m_Belt;

    public TrainingRequirement() {}


    public override RequirementStatus Update( object tracker )
    {
        bool success = false;
        int count = 0;

        if ( tracker != null )
        {
            TrainingSession session = tracker as TrainingSession;

            if ( session != null )
            {
                if ( m_Points )
                {
                    // The target is the last objective's Max plus the configured margin, so the
                    // session needs at least one objective. For example, a last Max of 500 and a
                    // margin of 50 require a score of at least 550.
                    double maximum = session.Objectives[session.Objectives.Count - 1 ].Max;
                    double val = maximum + m_PointsValue;

                    if ( Singleton<TrainingInfo>.Instance.MinigameCurrentScore >= val )
                    {
                        count += 1;
                        success = true;
                    }
                }
            }
        }

        // The stars check runs even when the tracker is null or is not a session.
        if ( m_Stars )
        {
            int completed = Singleton< TrainingInfo >.Instance.GetCompletedObjectives( false ).Count;

            if ( completed >= m_StarsValue )
            {
                count += 1;
                success = true;
            }
        }

        if (m_Belt != DisciplineBelt.None)
        {
            // Misc, None and Basic are left out, so only real disciplines are checked for the
            // belt.
            List<Discipline> disciplines = Utilities.GetValues<Discipline>();
            disciplines.Remove(Discipline.Misc);
            disciplines.Remove(Discipline.None);
            disciplines.Remove(Discipline.Basic);

            int count2 = 0;
            for (int i = 0; i < disciplines.Count; i++)
            {
                DisciplineBelt belt = GameState.Fighter.Training.GetBelt(disciplines[i]);
                if (belt == m_Belt)
                {
                    //This counts the number of forms that has this particular belt.
                    count2 = count2 + 1;
                }
            }
            // The tally is compared with the requirement's Max and replaces count rather than
            // adding to it. For example, with Max 3 and four disciplines at the belt, count
            // becomes 4 and success is true. Below Max, count keeps whatever the earlier checks
            // added.
            if (count2 >= Max) {
                count = count2;
                success = true;
            }

        }


        // Unlike the combat check there is no floor of one here, so a met stars or points check
        // adds exactly 1.
        return new RequirementStatus( success, count );
    }
}
