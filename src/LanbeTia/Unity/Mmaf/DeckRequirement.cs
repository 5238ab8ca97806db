/*
 * Decides whether deck-building conditions are met for an achievement. Unlike the combat check,
 * meeting any one configured condition marks it complete, and each condition met adds one to
 * amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class DeckRequirement : Requirement
    {
        [SerializeField] private bool m_DeckMade;
        [SerializeField] private int m_DiffDisciplines;
        [SerializeField] private int m_MoveLevel;

        //method
        public override RequirementStatus Update(object tracker)
        {
            bool completed = false;
            int amount = 0;


            // Tutorial state comes from GameState, so this condition counts even without a
            // FighterProfile tracker.
            if (m_DeckMade == true && GameState.User.Tutorial.IsDeckComplete == true)
            {
                completed = true;
                amount++;
            }

            FighterProfile player = tracker as FighterProfile;

            if (player != null && tracker != null)
            {
                // The profile's active deck must be valid, but the deck examined is built from
                // GameState.Fighter's active deck.
                if (player.Decks.IsActiveValid() == true)
                {
                    Deck playerDeckTrain = new Deck(GameState.Fighter.Decks.Active);

                    if (m_DiffDisciplines > 0)
                    {
                        List<Discipline> disciplines = new List<Discipline>();

                        for (int i = 0; i < playerDeckTrain.Skills.Count; i++)
                        {
                            if (disciplines.Contains(playerDeckTrain.Skills[i].Move.Discipline) == false)
                            {
                                disciplines.Add(playerDeckTrain.Skills[i].Move.Discipline);
                            }
                        }

                        // Needs exactly this many distinct disciplines, so m_DiffDisciplines 3
                        // fails with two or with four.
                        if (disciplines.Count == m_DiffDisciplines)
                        {
                            completed = true;
                            amount++;
                        }
                    }

                    if (m_MoveLevel > 0)
                    {
                        // Any single skill at or above m_MoveLevel is enough.
                        SkillState skill = player.Skills.States.Find(s => s.Level >= m_MoveLevel);

                        if (skill != null)
                        {
                            completed = true;
                            amount++;
                        }
                    }
                }
            }

            return new RequirementStatus(completed, amount);
        }
    }
}
