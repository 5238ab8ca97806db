/*
 * Decides whether one finished match meets an achievement's combat conditions and how much the
 * match counts toward progress. Update accepts only a MatchStamp, and any other tracker yields not
 * completed with an amount of zero. Each configured condition is checked on its own against the
 * player's and opponent's stamps. A condition left at zero, false or None is ignored, a failing
 * condition clears completed, and most conditions also add their matching statistic to amount. An
 * amount of zero becomes 1 before the status is returned.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class CombatRequirement : Requirement
    {
        /// <summary>
        /// When true, the player must have at least one of that event in the match.
        /// </summary>
        [SerializeField] private bool m_PerformKo;
        [SerializeField] private bool m_PerformSub;
        [SerializeField] private bool m_DefendKo;
        [SerializeField] private bool m_DefendSub;
        [SerializeField] private bool m_Win;
        [SerializeField] private bool m_Lose;
        /// <summary>
        /// Zero means any round count; otherwise the match must last exactly this many rounds.
        /// </summary>
        [SerializeField] private int m_RoundNumber;
        /// <summary>
        /// Totals and single-hit sizes that must be reached; zero disables each one.
        /// </summary>
        [SerializeField] private int m_DealTotalDamage;
        [SerializeField] private int m_DefendTotalDamage;
        [SerializeField] private int m_DealDamageOneHit;
        [SerializeField] private int m_TakeDamageOneHit;
        /// <summary>
        /// None disables this; otherwise the player must have triggered this secondary, and
        /// m_InATurn, m_SecondaryValue and m_InAFight choose how that is tested.
        /// </summary>
        [SerializeField] private SecondaryType m_PerformSecondary;
        [SerializeField] private SecondaryType m_DefendSecondary;
        [SerializeField] private int m_BlockHits;
        [SerializeField] private int m_DealHits;
        [SerializeField] private BodyPart m_CauseWeakness;
        /// <summary>
        /// A list containing GameLocation.None accepts any location; otherwise the match location
        /// must be in the list.
        /// </summary>
        [SerializeField] private List<GameLocation> m_Location;
        [SerializeField] private int m_SecondaryValue;
        /// <summary>
        /// Minimum level gap between the fighters in either direction; zero disables it.
        /// </summary>
        [SerializeField] private int m_LevelDiff;
        /// <summary>
        /// Counts uses of this secondary's moves that did not trigger it.
        /// </summary>
        [SerializeField] private SecondaryType m_FailSecondary;
        [SerializeField] private bool m_InATurn;
        [SerializeField] private bool m_InAFight;
        /// <summary>
        /// Every skill in the active deck must cost at least this much stamina.
        /// </summary>
        [SerializeField] private int m_MinStamina;
        
        //methods
        public override RequirementStatus Update(object tracker)
        {
            // Conditions can only clear completed and nothing sets it back, so a single failed
            // condition decides the result.
            bool completed = true;
            int amount = 0;

            if (tracker != null)
            {
                MatchStamp stamp = tracker as MatchStamp;

                if (stamp != null)
                {
                    FighterStamp player = stamp.PlayerStamp;
                    FighterStamp opponent = stamp.OpponentStamp;

                    // Won is read as a count, where zero means the player did not win.
                    if (m_Win == true && player.Won == 0)
                    {
                        completed = false;
                    }

                    if (m_Lose == true && player.Won > 0)
                    {
                        completed = false;
                    }

                    // With m_RoundNumber 3 the stamp must hold exactly three rounds, so a
                    // two-round match fails.
                    if (m_RoundNumber > 0 && m_RoundNumber != stamp.Rounds.Count)
                    {
                        completed = false;
                    }

                    // The raw stat is added even when it falls short, so amount reflects partial
                    // progress.
                    if (m_DealTotalDamage > 0)
                    {
                        amount += player.StatsBySecondaries.GetStat (SecondaryInfoType.DamageDealt, SecondaryType.None);

                        if (player.StatsBySecondaries.GetStat (SecondaryInfoType.DamageDealt, SecondaryType.None) < m_DealTotalDamage)
                        {
                            completed = false;
                        }
                    }

                    if (m_DefendTotalDamage > 0)
                    {
                        amount += player.StatsBySecondaries.GetStat (SecondaryInfoType.DamageDefended, SecondaryType.None);
                        
                        if (player.StatsBySecondaries.GetStat (SecondaryInfoType.DamageDefended, SecondaryType.None) < m_DefendTotalDamage)
                        {
                            completed = false;
                        }
                    }

                    if (m_PerformKo == true)
                    {
                        amount += player.KoPerformed;

                        if (player.KoPerformed == 0)
                        {
                            completed = false;
                        }
                    }

                    if (m_PerformSub == true)
                    {
                        amount += player.SubmissionPerformed;

                        if (player.SubmissionPerformed == 0)
                        {
                            completed = false;
                        }
                    }

                    if (m_DefendKo == true)
                    {   
                        amount += player.KoDefended;

                        if (player.KoDefended == 0)
                        {
                            completed = false;
                        }
                    }

                    if (m_DefendSub == true)
                    {
                        amount += player.SubmissionDefended;

                        if (player.SubmissionDefended == 0)
                        {
                            completed = false;
                        }
                    }

                    if (m_DealDamageOneHit > 0)
                    {
                        amount += player.BiggestHit;

                        if (player.BiggestHit < m_DealDamageOneHit)
                        {
                            completed = false;
                        }
                    }

                    if (m_TakeDamageOneHit > 0)
                    {
                        // Taking a big hit is read from the opponent's biggest hit, not the
                        // player's.
                        amount += opponent.BiggestHit;

                        if (opponent.BiggestHit < m_TakeDamageOneHit)
                        {
                            completed = false;
                        }
                    }

                    // Blocks and landed hits use the per-turn counters on the player stamp.
                    if (m_BlockHits > 0)
                    {
                        amount += player.MovesBlockedInTurn;

                        if (player.MovesBlockedInTurn < m_BlockHits)
                        {
                            completed = false;
                        }
                    }

                    if (m_DealHits > 0)
                    {   
                        amount += player.MovesLandedInTurn;

                        if (player.MovesLandedInTurn < m_DealHits)
                        {
                            completed = false;
                        }
                    }

                    // A body part missing from the opponent's Weaknesses fails just as a zero
                    // count does.
                    if (m_CauseWeakness != BodyPart.None)
                    {
                        if(opponent.Weaknesses.ContainsKey(m_CauseWeakness) == true)
                        {
                            amount += opponent.Weaknesses[m_CauseWeakness];

                            if(opponent.Weaknesses[m_CauseWeakness] == 0)
                            {
                                completed = false;
                            }
                        }
                        else
                        {
                            completed = false;
                        }
                    }

                    // With m_InATurn false and m_SecondaryValue zero, the trigger count must be
                    // nonzero, or reach Max when m_InAFight is set. With m_SecondaryValue set, the
                    // SecondaryValue stat must reach it and amount is unchanged. With m_InATurn
                    // set, the best single turn is tested.
                    if (m_PerformSecondary != SecondaryType.None)
                    {
                        if (m_InATurn == false)
                        {
                            if (m_SecondaryValue == 0)
                            {
                                if (m_InAFight == false)
                                {
                                    if(player.StatsBySecondaries.ExistsInStats(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary) == true)
                                    {
                                        amount += player.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary);

                                        if (player.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary) == 0)
                                        {
                                            completed = false;
                                        }
                                    }
                                    else
                                    {
                                        completed = false;
                                    }
                                }
                                else
                                {
                                    if (player.StatsBySecondaries.ExistsInStats(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary) == true)
                                    {
                                        amount += player.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary);

                                        // Max comes from the base Requirement: with Max 5, three
                                        // triggers in the fight fail but still add 3 to amount.
                                        if (player.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary) < Max)
                                        {
                                            completed = false;
                                        }
                                    }
                                    else
                                    {
                                        completed = false;
                                    }
                                }
                            }
                            else
                            {
                                // Presence is checked on the SecondaryTriggered stat, but the
                                // value compared is the SecondaryValue stat.
                                if (player.StatsBySecondaries.ExistsInStats(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary) == true)
                                {
                                    int value = player.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryValue, m_PerformSecondary);

                                    if (value < m_SecondaryValue)
                                    {
                                        completed = false;
                                    }
                                }
                                else
                                {
                                    completed = false;
                                }
                            }
                        }
                        else
                        {
                            // The highest single-turn count must reach Max.
                            amount += player.StatsBySecondaries.GetHighestStat(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary);

                            if (player.StatsBySecondaries.GetHighestStat(SecondaryInfoType.SecondaryTriggered, m_PerformSecondary) < Max)
                            {
                                completed = false;
                            }
                        }
                    }

                    if (m_DefendSecondary != SecondaryType.None)
                    {
                        // Defending a secondary is measured as damage blocked against it; a
                        // missing or zero entry fails.
                        if (player.StatsBySecondaries.ExistsInStats(SecondaryInfoType.DamageBlocked, m_DefendSecondary) == true)
                        {
                            amount += player.StatsBySecondaries.GetStat(SecondaryInfoType.DamageBlocked, m_DefendSecondary);

                            if (player.StatsBySecondaries.GetStat(SecondaryInfoType.DamageBlocked, m_DefendSecondary) == 0)
                            {
                                completed = false;
                            }
                        }
                        else
                        {
                            completed = false;
                        }
                    }

                    // An empty list fails every match, since it contains neither None nor the
                    // match location.
                    if (m_Location.Contains(GameLocation.None) == false)
                    {
                        if(m_Location.Contains(stamp.Location) == false)
                        {
                            completed = false;
                        }
                    }

                    if (m_LevelDiff != 0)
                    {
                        // Abs makes the gap symmetric: levels 4 and 9 give 5, which meets
                        // m_LevelDiff 5 whichever fighter is higher.
                        int levelDiff = Mathf.Abs(player.Level - opponent.Level);

                        if (levelDiff < m_LevelDiff)
                        {
                            completed = false;
                        }
                    }

                    if (m_FailSecondary != SecondaryType.None)
                    {
                        // Six uses with two triggers give change 4, which is added to amount;
                        // three uses with three triggers give 0 and fail.
                        int total = (int)player.StatsBySecondaries.GetStat(SecondaryInfoType.MovesUsed, m_FailSecondary);
                        int taken = (int)player.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryTriggered, m_FailSecondary);

                        int change = total - taken;

                        if (change > 0)
                        {
                            amount += change;
                        }
                        else
                        {
                            completed = false;
                        }
                    }

                    if (m_MinStamina > 0)
                    {
                        // Reads the current fighter's active deck from GameState, not from the
                        // stamp; if that deck is not valid, this check is skipped and cannot fail.
                        DeckStateCollection decks = GameState.Fighter.Decks;

                        if (decks.IsActiveValid() == true)
                        {
                            Deck deck = new Deck(decks.Active);

                            for (int i = 0; i < deck.Skills.Count; i++)
                            {
                                if (deck.Skills[i].Stamina < m_MinStamina)
                                {
                                    completed = false;
                                    // One skill under the minimum is enough to fail, so the scan
                                    // stops there.
                                    break;
                                }
                            }
                        }
                    }

                    // A qualifying match with no counted stats still reports a nonzero amount.
                    if (amount == 0)
                    {
                        amount = 1;
                    }

                    return new RequirementStatus(completed, amount);
                }
            }

            // Reached for a null tracker or one that is not a MatchStamp.
            return new RequirementStatus(false, 0);
        }
    }
}
