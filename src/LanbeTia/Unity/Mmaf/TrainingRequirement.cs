/*
 * Checks belt progress across all of the user's fighters: the highest per-fighter count for m_Belt
 * must reach Max and becomes the amount. With no belt set, the result is complete with amount 0.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TrainingRequirement : Requirement
    {
        [SerializeField] private DisciplineBelt m_Belt;

        //method
        public override RequirementStatus Update(object tracker)
        {
            bool completed = true;
            int amount = 0;

            if (m_Belt != DisciplineBelt.None)
            {
                // Counts of 2, 5 and 1 give a highest of 5, which meets Max 5.
                List<int> totalPerBelt = GameState.User.Fighters.Extract(f => f.Training.GetBeltCount(m_Belt));

                int highest = totalPerBelt.Highest();

                if (highest < Max)
                {
                    completed = false;
                }

                amount += highest;
            }

            return new RequirementStatus(completed, amount);
        }
    }
}
