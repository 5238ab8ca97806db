/*
 * Training session that runs a minigame. It holds the minigame type, a score increment, a timer
 * length and a list of numeric parameter sets. Each parameter set is a list of doubles. Lookups
 * choose a set with one index and a value inside that set with another, and an out-of-range value
 * index reads as 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class MinigameSession : TrainingSession
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private MinigameType             m_Type;
    [SerializeField]
    private List<SessionParameter>    m_Parameters;
    [SerializeField]
    private int                      m_ScoreIncrement;
    [SerializeField]
    private float                    m_TimerLength;
    //============================================================
    //  Properties
    //============================================================
    public int ScoreIncrement
    {
        get { return m_ScoreIncrement; }
    }
    public float TimerLength
    {
        get { return m_TimerLength; }
    }
    public MinigameType Type
    {
        get { return m_Type; }
    }
    //============================================================
    //  Access Methods
    //============================================================
    public int GetParamCount(int index = -1)
    {
        if(index < 0)
            return m_Parameters.Count;
        else if(index < m_Parameters.Count)
            return m_Parameters[index].Count;
        else
            return 0;
    }
    /// <summary>
    /// GetParam returns a double, so this cast narrows it to float.
    /// </summary>
    public float GetFloatParam(int index, int innerIndex = 0)
    {
        return (float)GetParam(index, innerIndex);
    }
    /// <summary>
    /// The cast truncates toward zero, so a stored 2.9 becomes 2 and -2.9 becomes -2.
    /// </summary>
    public int GetIntParam(int index, int innerIndex = 0)
    {
        return (int)GetParam(index, innerIndex);
    }
    /// <summary>
    /// The set is chosen by innerIndex and the value within it by index. GetIntParam(2) therefore
    /// reads the third value of the first set. innerIndex is not range-checked here.
    /// </summary>
    private double GetParam(int index, int innerIndex)
    {
        return m_Parameters[innerIndex].GetParam(index);
    }
    //============================================================
    //  SessionParameter class
    //============================================================
    [System.Serializable]
    public class SessionParameter
    {
        [SerializeField]
        private List<double> m_Values;

        public int Count
        {
            get { return m_Values.Count; }
        }
        /// <summary>
        /// Out-of-range or negative indexes return 0 instead of throwing.
        /// </summary>
        public double GetParam(int index)
        {
            var ret = 0d;

            if(index >= 0 && index < m_Values.Count)
                ret = m_Values[index];

            return ret;
        }
    }
    //============================================================
}
