/*
 * Serializable level entry holding a secondary effect, a stamina figure and a value, all set only
 * through Unity serialization.
 */
using System;
using UnityEngine;

[Serializable]
public class Level
{
    [SerializeField]
    private SecondaryEffect m_Effect;
    [SerializeField]
    private int m_Stamina;
    [SerializeField]
    private int m_Value;

    public SecondaryEffect Effect
    {
        get
        {
            return m_Effect;
        }
    }

    public int Stamina
    {
        get
        {
            return m_Stamina;
        }
    }
    public int Value
    {
        get
        {
            return m_Value;
        }
    }
}
