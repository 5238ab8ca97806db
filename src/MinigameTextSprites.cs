/*
 * Supplies a list of result sprites for a minigame and outcome in two steps: the outer GetImages
 * picks the nested per-minigame set, and that set's own GetImages picks the perfect, success or
 * fail list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MinigameTextSprites
{
    /// <summary>
    /// Groups the three outcome lists for one minigame; it is private, so only the fields below use
    /// it.
    /// </summary>
    [Serializable]
    private class MinigameSuccessSprites
    {
        [SerializeField] private List<Sprite> m_Perfect;
        [SerializeField] private List<Sprite> m_Success;
        [SerializeField] private List<Sprite> m_Fail;

        public List<Sprite> GetImages(MinigameSuccess success)
        {
            switch (success)
            {
                case MinigameSuccess.Perfect: return m_Perfect.Clone();
                case MinigameSuccess.Success: return m_Success.Clone();
                case MinigameSuccess.Fail: return m_Fail.Clone();
                // An unknown outcome yields a new empty list, not null.
                default: return new List<Sprite>();
            }
        }
    }

    [SerializeField] private MinigameSuccessSprites m_MatchColours;
    [SerializeField] private MinigameSuccessSprites m_TapToFill;
    [SerializeField] private MinigameSuccessSprites m_DotToDot;
    [SerializeField] private MinigameSuccessSprites m_SwingBar;
    [SerializeField] private MinigameSuccessSprites m_GolfBar;

    public List<Sprite> GetImages(MinigameType minigame, MinigameSuccess success)
    {
        switch (minigame)
        {
            case MinigameType.MatchColours: return m_MatchColours.GetImages(success);
            case MinigameType.TapToFill: return m_TapToFill.GetImages(success);
            case MinigameType.DotToDot: return m_DotToDot.GetImages(success);
            case MinigameType.SwingBar: return m_SwingBar.GetImages(success);
            case MinigameType.GolfBar: return m_GolfBar.GetImages(success);
            // An unknown minigame returns null, unlike the nested lookup's empty list, so callers
            // must check for both.
            default: return null;
        }
    }
}
