/*
 * Checks a gate condition against the current fighter, either a count of disciplines at or above a
 * belt or a total star count, compared with the Max threshold from the base Requirement.
 */
using System;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {

  [Serializable]
  public class GateNodeRequirement : Requirement {

    [SerializeField]
    private Discipline m_Discipline;

    [SerializeField]
    private DisciplineBelt m_Belt;

    [SerializeField]
    private GateType m_Type;

    public GateNodeRequirement() { }

    public GateType Type {  get { return m_Type; } }

    public DisciplineBelt Belt {  get { return m_Belt; } }

    /// <summary>
    /// Example: with Max 2, m_Belt casting to 3 and unlocked belts casting to 1, 3 and 5, two
    /// match, so the status succeeds with value 2. Discipline.None counts every unlocked
    /// discipline; any other gate type fails with 0.
    /// </summary>
    public override RequirementStatus Update(object tracker) {
      FighterProfile fighter = GameState.Fighter;

      switch(m_Type) {
        case GateType.Discipline:
          List<Discipline> disciplines = fighter.Training.GetUnlockedDisciplines();
          if(m_Discipline != Discipline.None) {
            disciplines.RemoveAll(d => d != m_Discipline);
          }
          List<DisciplineBelt> belts = disciplines.Extract(d => fighter.Training.GetBelt(d));
          int matches = belts.FindAll(b => (int)b >= ((int)m_Belt)).Count;
          return new RequirementStatus(matches >= Max, matches);

        case GateType.Stars:
          int stars = fighter.Story.GetTotalStars();
          return new RequirementStatus(stars >= Max, stars);
      }
      return new RequirementStatus(false, 0d);
    }
  }
}
