/*
 * Looks up the inspector-assigned sprite for a Discipline value through a stateless switch over
 * seven serialized sprites.
 */
using System;
using UnityEngine;

[Serializable]
public class DisciplineSprites
{
    [SerializeField] private Sprite m_None;
    [SerializeField] private Sprite m_Basic;
    [SerializeField] private Sprite m_Boxing;
    [SerializeField] private Sprite m_Kickboxing;
    [SerializeField] private Sprite m_MuayThai;
    [SerializeField] private Sprite m_Wrestling;
    [SerializeField] private Sprite m_JuJitsu;

    public Sprite GetImage(Discipline discipline)
    {
        switch (discipline)
        {
            case Discipline.None: return m_None;
            case Discipline.Boxing: return m_Boxing;
            case Discipline.Kickboxing: return m_Kickboxing;
            case Discipline.MuayThai: return m_MuayThai;
            case Discipline.Wrestling: return m_Wrestling;
            case Discipline.JuJitsu: return m_JuJitsu;
            case Discipline.Basic: return m_Basic;
            // MMA and Misc have no dedicated sprite and, like any unlisted value, return null,
            // unlike None, which has its own sprite.
            case Discipline.MMA:
            case Discipline.Misc:
            default: return null;
        }
    }
}
