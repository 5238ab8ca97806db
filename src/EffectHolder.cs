using UnityEngine;
using System;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Pairs a prefab with the RectTransform it is spawned under.
/// </summary>
[Serializable]
public class PrefabEffect
{
    [SerializeField]
    GameObject m_Prefab;
    [SerializeField]
    RectTransform m_Parent;

    GameObject m_Effect;

    public void SetParent(RectTransform parent)
    {
        m_Parent = parent;
    }

    /// <summary>
    /// The effect is spawned the first time it is turned on and kept, hidden, when turned off.
    /// </summary>
    public void Toggle(bool state)
    {
        if (state && m_Effect == null && m_Prefab != null)
        {
            m_Effect = Utilities.Clone(m_Prefab, m_Parent);
        }

        if (m_Effect != null)
        {
            m_Effect.SetActive(state);
        }
    }
}
