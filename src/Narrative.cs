/*
 * Game data holding a serialized list of top and bottom narrative pairs.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Narrative : GameData
{
    [SerializeField]
    private List<NarrativePair> m_SubNarratives;
}
