/*
 * Maps each MinigameType to its inspector-assigned sprite through a stateless switch over five
 * serialized fields.
 */
using System;
using UnityEngine;

[Serializable]
public class MinigameSprites
{
    [SerializeField] private Sprite m_TapToFill;
    [SerializeField] private Sprite m_DotToDot;
    [SerializeField] private Sprite m_SwingBar;
    [SerializeField] private Sprite m_GolfBar;
    [SerializeField] private Sprite m_MatchColours;

    public Sprite GetImage(MinigameType minigame)
    {
        switch (minigame)
        {
            case MinigameType.TapToFill: return m_TapToFill;
            case MinigameType.DotToDot: return m_DotToDot;
            case MinigameType.SwingBar: return m_SwingBar;
            case MinigameType.GolfBar: return m_GolfBar;
            case MinigameType.MatchColours: return m_MatchColours;
            // An unlisted minigame type returns null, so callers must handle a missing sprite.
            default: return null;
        }
    }
}
