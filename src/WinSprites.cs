/*
 * Maps a WinType to its sprite, with Submission and TapOut sharing one sprite and KO and TKO using
 * separate ones.
 */
using System;
using UnityEngine;

[Serializable]
public class WinSprites
{
    [SerializeField] private Sprite m_Submission;
    [SerializeField] private Sprite m_Knockout;
    [SerializeField] private Sprite m_Tko;

    public Sprite GetImage(WinType type)
    {
        switch (type)
        {
            case WinType.Submission: return m_Submission;
            case WinType.TapOut: return m_Submission;
            case WinType.KO: return m_Knockout;
            case WinType.TKO: return m_Tko;
            // None, Any and any other unlisted value return null.
            case WinType.None:
            case WinType.Any:
            default: return null;
        }
    }
}
