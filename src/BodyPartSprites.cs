/*
 * Picks a sprite for one body part or for a set of parts; the list overload falls back to the
 * single-part lookup or to a two-part combination sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BodyPartSprites
{
    [SerializeField] private Sprite m_Head;
    [SerializeField] private Sprite m_Torso;
    [SerializeField] private Sprite m_Leg;
    [SerializeField] private Sprite m_HeadTorso;
    [SerializeField] private Sprite m_TorsoLeg;

    public Sprite GetImage(List<BodyPart> part)
    {
        // single element list, force the singular overload.
        if (part.Count == 1)
            return GetImage(part[0]);

        // return the correct combination body part.
        if (part.Contains(BodyPart.Head) && part.Contains(BodyPart.Torso))
            return m_HeadTorso;
        if (part.Contains(BodyPart.Torso) && part.Contains(BodyPart.Leg))
            return m_TorsoLeg;
        // Any set without Torso (Head with Leg, or an empty list) falls back to the leg sprite; a
        // list holding all three parts gets m_HeadTorso because that check runs first.
        return m_Leg;
    }

    public Sprite GetImage(BodyPart part)
    {
        switch (part)
        {
            case BodyPart.Head: return m_Head;
            case BodyPart.Torso: return m_Torso;
            case BodyPart.Leg: return m_Leg;
            default: return m_Leg;
        }
    }
}
