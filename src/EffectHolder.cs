using UnityEngine;
using System;

/// <summary>
/// Pairs a prefab with the RectTransform it is spawned under.
/// </summary>
[Serializable]
public class EffectHolder
{
    [SerializeField]
    GameObject m_Prefab;
    [SerializeField]
    RectTransform m_Parent;
}
