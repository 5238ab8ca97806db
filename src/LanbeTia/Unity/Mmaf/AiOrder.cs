/// <summary>
/// Data struture to falicitate the orders the AI should use to select moves
/// </summary>

using System;
using System.Collections.Generic;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class AiOrder
    {
        #region varaibles
        [SerializeField]
        List<TurnOrder> m_Turns;

        /// <summary>
        /// internal class to make the format nice for when it is deserialised by lttb
        /// </summary>
        [Serializable]
        private class TurnOrder
        {
            [SerializeField]
            private List<int> m_Skills;

            #region accessor
            public List<int> Skills
            {
                // Returns a copy, so edits by the caller never reach the stored order.
                get { return m_Skills.Clone(); }
            }
            #endregion

            /// <summary>
            /// Stores the list passed in without copying it, so later changes the caller makes to
            /// that list show through Skills.
            /// </summary>
            public void SetOrder(List<int> order)
            {
                m_Skills = order;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Turn orders repeat once the fight runs past the list, for example with three turns index
        /// 4 gives turn 1. m_Turns must hold at least one entry, because an empty list makes the
        /// modulo divide by zero, and a negative index gives a negative remainder.
        /// </summary>
        public List<int> GetTurnOrder(int index)
        {
            // index is how deep way are we into the fight, so we need to mod it to loop
            int i = index % m_Turns.Count;
            return m_Turns[i].Skills;
        }

        /// <summary>
        /// Replaces any loaded turns with a single turn whose only skill is 1, so GetTurnOrder
        /// always returns that one-item list afterwards.
        /// </summary>
        public void SetTurn()
        {
            m_Turns = new List<TurnOrder>();
            TurnOrder s = new TurnOrder();
            s.SetOrder(new List<int>() { 1 });
            m_Turns.Add(s);
        }

        #endregion
    }
}
