/*
 * Serializable pairing of a bottom and a top SubNarrative, with no other members.
 */
using UnityEngine;

[System.Serializable]
public class NarrativePair
{
    [SerializeField]
    private SubNarrative m_Bottom;
    [SerializeField]
    private SubNarrative m_Top;
}
