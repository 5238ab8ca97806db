/*
 * Hides the renderers of tagged scenery whenever this object's position lies inside that scenery's
 * box collider, and shows them again otherwise. On enable it gathers objects tagged Disable and
 * their BoxColliders. Each LateUpdate tests the position against each collider's bounds. Disabling
 * or Clear shows everything again, and if any gathered object has been destroyed the lists are
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectDisabler : MonoBehaviour
{
    #region MEMBERS

    private List<BoxCollider> m_Colliders;
    private List<GameObject> m_Objects;

    #endregion MEMBERS

    #region UNITY

    void Awake()
    {
        m_Colliders = new List<BoxCollider>();
        m_Objects = new List<GameObject>();
    }

    public void OnEnable()
    {
        FindNewObjects();
    }

    public void OnDisable()
    {
        EnableObjects();
    }

    void FindNewObjects()
    {
        // Searches only when the list is empty, so re-enabling keeps the earlier set unless Clear
        // or LateUpdate emptied it.
        if (m_Objects.Count == 0)
        {
            m_Objects = GameObject.FindGameObjectsWithTag("Disable").ToList();
            m_Colliders = m_Objects.Extract(obj => obj.GetComponent<BoxCollider>());
        }
    }

    void EnableObjects()
    {
        for (int i = 0; i < m_Colliders.Count; i++)
        {
            if (m_Colliders[i] != null)
            {
                ToggleRenderers(m_Colliders[i].transform.parent, true);
            }
        }
    }

    public void Clear()
    {
        EnableObjects();
        m_Objects = new List<GameObject>();
        m_Colliders = new List<BoxCollider>();
        this.enabled = false;
    }

    /// <summary>
    /// Returns true only when no gathered object has been destroyed; an empty list also gives true.
    /// </summary>
    bool CheckForEmpty()
    {
        for (int i = 0; i < m_Objects.Count; i++)
        {
            if (m_Objects[i] == null)
            {
                return false;
            }
        }

        return true;
    }

    void LateUpdate()
    {
        if (CheckForEmpty() == true)
        {
            for (int i = 0; i < m_Colliders.Count; i++)
            {
                if (m_Colliders[i] != null)
                {
                    if (m_Colliders[i].bounds.Contains(this.transform.position))
                    {
                        ToggleRenderers(m_Colliders[i].transform.parent, false);
                    }
                    else
                    {
                        ToggleRenderers(m_Colliders[i].transform.parent, true);
                    }
                }
            }
        }
        else
        {
            // A destroyed object triggers a full reset: surviving scenery is shown again before
            // the search repeats.
            EnableObjects();
            m_Objects = new List<GameObject>();
            m_Colliders = new List<BoxCollider>();
            FindNewObjects();
        }
    }

    #endregion UNITY

    #region UTIL

    /// <summary>
    /// Toggles every renderer on the given transform and its descendants, looked up fresh on each
    /// call.
    /// </summary>
    void ToggleRenderers(Transform disabler, bool state)
    {
        Renderer[] renderers = disabler.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = state;
        }
    }

    #endregion UTIL
}
