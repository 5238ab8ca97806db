/*
 * Holds one minigame session's serialized settings: its type, score increment, timer length and a
 * list of parameter lists of doubles. GetParamCount reports the sizes of those lists. The typed
 * getters read a value through GetParam and cast the double to float or int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class MinigameSession : TrainingSession
    {
        // Serialized fields
        [SerializeField]
        private MinigameType m_Type;
        [SerializeField]
        private List<SessionParameter> m_Parameters;
        [SerializeField]
        private int m_ScoreIncrement;
        [SerializeField]
        private float m_TimerLength;

        // Properties
        public override TrainingLocation Location { get { return TrainingLocation.Minigame; } }
        public int ScoreIncrement { get { return m_ScoreIncrement; } }
        public float TimerLength { get { return m_TimerLength; } }
        public MinigameType Type { get { return m_Type; } }

        /// <summary>
        /// A negative index counts the parameter lists, an index in range counts the values in that
        /// list, and any index past the end gives 0. With three lists, GetParamCount() is 3 and
        /// GetParamCount(5) is 0.
        /// </summary>
        public int GetParamCount(int index = -1)
        {
            if (index < 0)
            {
                return m_Parameters.Count;
            }
            else if (index < m_Parameters.Count)
            {
                return m_Parameters[index].Count;
            }

            return 0;
        }

        public float GetFloatParam(int index, int innerIndex = 0)
        {
            return (float) GetParam(index, innerIndex);
        }

        public int GetIntParam(int index, int innerIndex = 0)
        {
            // The cast truncates toward zero, so a stored 2.9 reads as 2 and -2.9 reads as -2.
            return (int) GetParam(index, innerIndex);
        }

        private double GetParam(int index, int innerIndex)
        {
            return m_Parameters[innerIndex].GetParam(index);
        }

        [Serializable]
        public class SessionParameter
        {
            [SerializeField]
            private List<double> m_Values;

            // Properties
            public int Count { get { return m_Values.Count; } }

            /// <summary>
            /// An index outside the stored values yields 0 instead of throwing.
            /// </summary>
            public double GetParam(int index)
            {
                double val = 0;
                if (index >= 0 && index < m_Values.Count)
                {
                    val = m_Values[index];
                }
                return val;
            }

            /// <summary>
            /// The given list becomes the values itself, so later changes made through that list
            /// show up here.
            /// </summary>
            public void SetValues(List<double> values)
            {
                m_Values = values;
            }
        }
    }
}
