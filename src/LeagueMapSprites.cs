/*
 * Maps each LeagueMap region to its inspector-assigned sprite through a stateless switch.
 */
using System;
using UnityEngine;

[Serializable]
public class LeagueMapSprites
{
    [SerializeField] private Sprite m_SouthAmerica;
    [SerializeField] private Sprite m_UnitedStates;
    [SerializeField] private Sprite m_Canada;
    [SerializeField] private Sprite m_Europe;
    [SerializeField] private Sprite m_Asia;

    public Sprite GetImage(LeagueMap type)
    {
        switch (type)
        {
            case LeagueMap.SouthAmerica: return m_SouthAmerica;
            case LeagueMap.UnitedStates: return m_UnitedStates;
            case LeagueMap.Canada: return m_Canada;
            case LeagueMap.Europe: return m_Europe;
            case LeagueMap.Asia: return m_Asia;
            // Values outside the five listed regions return null, leaving callers to handle a
            // missing map sprite.
            default: return null;
        }
    }
}
