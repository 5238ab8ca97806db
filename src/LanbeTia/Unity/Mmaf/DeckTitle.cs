/*
 * Decides whether a deck earns this title by how many of its non-Basic skills come from the
 * title's disciplines. Each read of TextId appends a new random suffix from 0 to m_Count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class DeckTitle : GameData
    {
        [SerializeField] private List<Discipline> m_Disciplines;
        [SerializeField] private float m_Percent;
        [SerializeField] private int m_Count;

        protected override string TextId { get { return base.TextId + "-" + Utilities.GetRandom(0, m_Count); } }

        public bool Matches(Deck deck)
        {
            if (deck.Count > 0)
            {
                var movesFromDisciplines = deck.Skills.FindAll(s => s.Move.Discipline != Discipline.Basic);
                var usedDisciplines = movesFromDisciplines.FindAll(s => m_Disciplines.Contains(s.Move.Discipline));

                // Basic skills count towards deck.Count but never towards the matches. For
                // example, in a 10-card deck with 6 matching skills, a percent of 0.5 gives 6 >=
                // 5, so the deck matches.
                return usedDisciplines.Count >= m_Percent * deck.Count;
            }

            // An empty deck matches only a title whose percent is exactly 0.
            return m_Percent == 0;
        }
    }
}
