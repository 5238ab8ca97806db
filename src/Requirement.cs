/*
 * Abstract requirement with a maximum. Each subclass implements Update to turn a tracker object
 * into a RequirementStatus. RequirementStatus carries a success flag, a count, a Set flag and a
 * back-reference to its Requirement.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class Requirement : GameData
{
    [SerializeField]
    private double m_Max;

    /// <summary>
    /// The tracker is passed untyped as object.
    /// </summary>
    public abstract RequirementStatus Update(object tracker);

    public double Max
    {
        get
        {
            return m_Max;
        }
    }
}

public class RequirementStatus
{
    /// <summary>
    /// The default status has failed, has a count of 0 and is not set.
    /// </summary>
    public RequirementStatus()
    {
        Success = false;
        Count = 0;
        Set = false;
    }
    public RequirementStatus(bool success, double count)
    {
        Success = success;
        Count = count;
        Set = false;
    }
    public RequirementStatus(bool success, double count, bool set)
    {
        Success = success;
        Count = count;
        Set = set;
    }

    /// <summary>
    /// No constructor assigns this, so it stays null until a caller sets it.
    /// </summary>
    public Requirement Requirement { get; set; }
    public bool Success { get; set; }
    public double Count { get; set; }
    public bool Set { get; set; }
}
