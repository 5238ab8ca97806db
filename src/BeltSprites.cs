/*
 * Maps each DisciplineBelt value to a sprite assigned in the Unity inspector. The class is
 * serialized as part of whatever object holds it, and GetImage is a plain lookup with no state
 * beyond the ten serialized sprite references.
 */
using System;
using UnityEngine;

[Serializable]
public class BeltSprites
{
    [SerializeField] private Sprite m_None;
    [SerializeField] private Sprite m_White;
    [SerializeField] private Sprite m_Red;
    [SerializeField] private Sprite m_Yellow;
    [SerializeField] private Sprite m_Orange;
    [SerializeField] private Sprite m_Green;
    [SerializeField] private Sprite m_Blue;
    [SerializeField] private Sprite m_Purple;
    [SerializeField] private Sprite m_Brown;
    [SerializeField] private Sprite m_Black;

    public Sprite GetImage(DisciplineBelt belt)
    {
        switch (belt)
        {
            case DisciplineBelt.None: return m_None;
            case DisciplineBelt.White: return m_White;
            case DisciplineBelt.Red: return m_Red;
            case DisciplineBelt.Yellow: return m_Yellow;
            case DisciplineBelt.Orange: return m_Orange;
            case DisciplineBelt.Green: return m_Green;
            case DisciplineBelt.Blue: return m_Blue;
            case DisciplineBelt.Purple: return m_Purple;
            case DisciplineBelt.Brown: return m_Brown;
            case DisciplineBelt.Black: return m_Black;
            // Any value outside the ten listed belts yields null, so callers that show the result
            // must cope with a missing sprite.
            default: return null;
        }
    }
}
