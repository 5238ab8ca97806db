/*
 * One level step of a skill: the experience requirement that Skill.GetNextLevelExp returns and the
 * multiplier that Skill.GetCurrentMultiplier reads.
 */
using System;

[Serializable]
public class SkillLevel
{
    [UnityEngine.SerializeField]
    private int m_Requirement;
    [UnityEngine.SerializeField]
    private double m_Multiplier;

    public SkillLevel(int requirement, double multiplier)
    {
        m_Requirement = requirement;
        m_Multiplier = multiplier;
    }

    public int Requirement
    {
        get
        {
            return m_Requirement;
        }
    }
    public double Multiplier
    {
        get
        {
            return m_Multiplier;
        }
    }
}
