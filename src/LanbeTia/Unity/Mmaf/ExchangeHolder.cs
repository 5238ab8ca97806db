/*
 * Pairs a crunch result with the card objects that show it. FindOffence and FindDefence pick, from
 * lists of UI objects, the one whose skill Id matches the result's starting skill.
 * UpdateCardValues then refreshes those cards with the exchange's starting or ending skills. When
 * no starting defence skill exists, the defence slot holds a non-card object, which takes the
 * defence damage as a status panel on the ending pass. The find methods read Result, so they fit
 * only holders built from a result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    // Data container to hold the UI representation of a card exchange 
    public class ExchangeHolder
    {
        public ExchangeHolder(CruncherResult result)
        {
            Offence = null;
            Defence = null;
            Result = result;
        }

        public ExchangeHolder(GameObject offense)
        {
            Offence = offense;
            Defence = null;
            Result = null;
        }

        public GameObject Offence { get; private set; }
        public GameObject Defence { get; private set; }
        public CruncherResult Result { get; private set; }
        /// <summary>
        /// Requires Result; holders built from an offence object alone have none.
        /// </summary>
        public bool PlayerIsOffence { get { return Result.PlayerIsOffence; } }
        public int Index { get; private set; }

        public void FindOffence(List<GameObject> offence)
        {
            if (Result.StartOffence() == null)
                return;
            
            // Stops at the first matching Id. Objects without a CombatSkillItem are logged and
            // skipped, and if nothing matches, Offence keeps its earlier value.
            for (int i = 0; i < offence.Count; i++)
            {
                CombatSkillItem card = offence[i].GetComponent<CombatSkillItem>();
                if (card != null) 
                {
                    if (Result.StartOffence().Id == card.Skill.Id)
                    {
                        Offence = card.gameObject;
                        break;
                    }
                }
                else 
                {
                    Debug.LogError("Unable to find OFFENSE!!!!");
                }
            }
        }

        public void FindDefence(List<GameObject> defence)
        {
            if (Result.StartDefence() == null)
            {
                // Takes the first object without a CombatSkillItem as the defender; Find returns
                // null if every entry is a card.
                Defence = defence.Find(d => d.GetComponent<CombatSkillItem>() == null);
                return;
            }

            for (int i = 0; i < defence.Count; i++)
            {
                CombatSkillItem card = defence[i].GetComponent<CombatSkillItem>();
                if (card != null)
                {
                    if (Result.StartDefence().Id == card.Skill.Id)
                    {
                        Defence = card.gameObject;
                        break;
                    }                        
                }
                else
                {
                    Debug.LogError("Unable to find Defense!!!!");
                }
            }
        }

        public void SetIndex(int index)
        {
            Index = index;
        }

        /// <summary>
        /// isStarting chooses between the skills from before and after the exchange. Both Offence
        /// and Defence must already be set, and nothing updates when the offence object has no
        /// card.
        /// </summary>
        public void UpdateCardValues(bool isStarting)
        {
            CombatSkillItem offense = Offence.GetComponent<CombatSkillItem>();
            if (offense != null)
            {
                UpdateCard(isStarting, false, offense);

                CombatSkillItem defense = Defence.GetComponent<CombatSkillItem>();
                if (defense != null)
                {
                    UpdateCard(isStarting, true, defense);
                }
                else if (!isStarting)
                {
                    // Only a non-card defender on the ending pass takes damage, using the result's
                    // defence damage.
                    var panel = Defence.GetComponent<CombatStatusPanel>();
                    var damage = Result.GetDefenseDamage();
                    DamageAndShakeAvatar(panel, damage);
                }
            }
        }

        void UpdateCard(bool isStarting, bool isDefence, CombatSkillItem card)
        {
            Skill skill = isDefence 
                ? (!isStarting ? Result.EndDefence() : Result.StartDefence())
                : (!isStarting ? Result.EndOffence() : Result.StartOffence());

            // A null skill leaves the card unchanged.
            if (skill != null)
            {
                card.Initialise(skill);
                if (!isStarting && HasActiveFxSecondary(skill))
                {
                    card.PlayFx(CombatCardFx.PerkShort);
                }
            }
        }

        bool HasActiveFxSecondary(Skill skill)
        {
            // Plays the short perk effect only when the skill has an active secondary and none of
            // its active secondaries is Critical, Combo, Reinforce or Overload. For example, a
            // skill with an active Combo never plays it, even if it has other active secondaries.
            if (skill.HasActiveSecondary() 
                && !skill.HasActiveSecondary(SecondaryType.Critical) 
                && !skill.HasActiveSecondary(SecondaryType.Combo)                 
                && !skill.HasActiveSecondary(SecondaryType.Reinforce)
                && !skill.HasActiveSecondary(SecondaryType.Overload))
            {
                return true;
            }

            return false;
        }

        void DamageAndShakeAvatar(CombatStatusPanel panel, int damage)
        {
            panel.DealDamage(damage);
        }
    }
}
