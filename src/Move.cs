/*
 * Describes one fight move: its discipline, targeted body parts, cage position, category and
 * display id. Images are chosen by display id, and localisation keys are built from m_Id passed
 * through GetSkillId rather than from the raw id. Clone makes a new Move that shares the same
 * Targets list, UpdateId appends text to the id, and GetSortId groups moves by their combination
 * of targets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class Move : GameData
{
    [SerializeField]
    private Discipline m_Discipline;
    [SerializeField]
    private List<BodyPart> m_Targets;
    [SerializeField]
    private CagePosition m_Position;
    [SerializeField]
    private Category m_Category;

    [SerializeField]
    private string m_DisplayId;

    /// <summary>
    /// The fields are filled by serialization or by Clone. The base constructor gives an empty id
    /// and, with no sprite type, the Move type itself.
    /// </summary>
    public Move()
    {
    }

    public override string SpriteId
    {
        get
        {
            return m_DisplayId;
        }
    }

    /// <summary>
    /// GetLocalisationKey in GameData uses this value, so the name key becomes "move-name-"
    /// followed by m_Id.GetSkillId().
    /// </summary>
    protected override string TextId
    {
        get
        {
            return m_Id.GetSkillId();
        }
    }

    public Discipline Discipline
    {
        get
        {
            return m_Discipline;
        }
    }
    public List<BodyPart> Targets
    {
        get
        {
            return m_Targets;
        }
    }
    public CagePosition Position
    {
        get
        {
            return m_Position;
        }
    }
    public Category Category
    {
        get
        {
            return m_Category;
        }
    }
    public string DisplayId
    {
        get
        {
            return m_DisplayId;
        }
    }
    public static Move Clone(Move move)
    {
        var cloned = new Move();

        cloned.m_Id = move.m_Id;
        cloned.m_Discipline = move.m_Discipline;
        cloned.m_Category = move.m_Category;
        cloned.m_Position = move.m_Position;
        // Only the list reference is copied, so adding to or removing from one move's targets
        // changes the clone's targets too.
        cloned.m_Targets = move.m_Targets;
        cloned.m_DisplayId = move.m_DisplayId;

        return cloned;
    }

    public void UpdateId(string text)
    {
        // Appending changes Id and therefore TextId's input. SpriteId uses m_DisplayId and is
        // unaffected.
        m_Id += text;
    }
    /// <summary>
    /// Head only gives 0, Head and Torso 1, Head and Leg 2, all three 3, Torso only 4, and Torso
    /// and Leg 5. Leg only, or none of the three, gives 6. Any other body parts are ignored.
    /// </summary>
    public int GetSortId()
    {
        if (Targets.Contains(BodyPart.Head) && !Targets.Contains(BodyPart.Torso) && !Targets.Contains(BodyPart.Leg))
            return 0;
        if (Targets.Contains(BodyPart.Head) && Targets.Contains(BodyPart.Torso) && !Targets.Contains(BodyPart.Leg))
            return 1;
        if (Targets.Contains(BodyPart.Head) && !Targets.Contains(BodyPart.Torso) && Targets.Contains(BodyPart.Leg))
            return 2;
        if (Targets.Contains(BodyPart.Head) && Targets.Contains(BodyPart.Torso) && Targets.Contains(BodyPart.Leg))
            return 3;
        if (!Targets.Contains(BodyPart.Head) && Targets.Contains(BodyPart.Torso) && !Targets.Contains(BodyPart.Leg))
            return 4;
        if (!Targets.Contains(BodyPart.Head) && Targets.Contains(BodyPart.Torso) && Targets.Contains(BodyPart.Leg))
            return 5;

        return 6;
    }
}
