using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class AIData : ScriptableObject
{
    [SerializeField] private List< AIWeights > m_Weights;

    public AIWeights GetWeight( string id )
    {
        var obj = m_Weights.FindById( id );
        
        if ( obj != null ) { return obj; }

        // An unknown id falls back to a random weight set rather than null.
        return m_Weights.GetRandom();
    }
}

[Serializable]
public class AIWeights : GameData
{
    [SerializeField] private double m_Damage;
    [SerializeField] private double m_Defense;
    [SerializeField] private SkillWeight m_Target;
    [SerializeField] private Values m_Values;

    public double Damage { get { return m_Damage; } }
    public double Defense { get { return m_Defense; } }
    public SkillWeight Targets { get { return m_Target; } }
    public Values Values { get { return m_Values; } }
}

#if TWINS // from another version; the LanbeTia.Unity.Mmaf copy is built
[Serializable]
public class SkillWeight
{
    [SerializeField] private double m_Value1;
    [SerializeField] private double m_Value2;

    public double A { get { return m_Value1; } }
    public double B { get { return m_Value2; } }
}

[Serializable]
public class Values : Map< SecondaryType, SkillWeight >
{

}
#endif
