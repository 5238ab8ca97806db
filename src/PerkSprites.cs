/*
 * Maps each SecondaryType perk to an inspector-assigned sprite; types without their own art share
 * the critical sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class PerkSprites
{
    /// <summary>
    /// Twelve serialized sprites serve seventeen listed types, with m_Critical as the shared one.
    /// </summary>
    [SerializeField] private Sprite m_Submission;
    [SerializeField] private Sprite m_Takedown;
    [SerializeField] private Sprite m_Critical;
    [SerializeField] private Sprite m_Counter;
    [SerializeField] private Sprite m_Harden;
    [SerializeField] private Sprite m_Combo;
    [SerializeField] private Sprite m_Evade;
    [SerializeField] private Sprite m_Stun;
    [SerializeField] private Sprite m_Sweep;
    [SerializeField] private Sprite m_Hold;
    [SerializeField] private Sprite m_Standup;
    [SerializeField] private Sprite m_Knockout;

    public Sprite GetImage(SecondaryType type)
    {
        switch (type)
        {
            case SecondaryType.Submission: return m_Submission;
            // Transition, Overload, Stamina, Feint and DefenseTransition have no dedicated field
            // and reuse m_Critical, so changing that sprite changes all of them.
            case SecondaryType.Transition: return m_Critical;
            case SecondaryType.Takedown: return m_Takedown;
            case SecondaryType.Critical: return m_Critical;
            case SecondaryType.Overload: return m_Critical;
            case SecondaryType.Stamina: return m_Critical;
            case SecondaryType.Counter: return m_Counter;
            case SecondaryType.Harden: return m_Harden;
            case SecondaryType.Combo: return m_Combo;
            case SecondaryType.Feint: return m_Critical;
            case SecondaryType.Evade: return m_Evade;
            case SecondaryType.Stun: return m_Stun;
            case SecondaryType.Sweep: return m_Sweep;
            case SecondaryType.DefenseTransition: return m_Critical;
            case SecondaryType.Hold: return m_Hold;
            case SecondaryType.Knockout: return m_Knockout;
            case SecondaryType.Standup: return m_Standup;
            // Unlisted values also fall back to m_Critical instead of null, so this lookup returns
            // null only if the assigned field itself is empty.
            default: return m_Critical;
        }
    }
}
