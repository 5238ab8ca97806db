/*
 * A serialized tutorial that adds one inspector-set TutorialArea, exposed read-only through Area.
 */
using System;
using UnityEngine;



[Serializable]
public class TutorialStandalone : Tutorial
{
    #region Data

    [SerializeField]
    private TutorialArea m_Area;

    #endregion Data

    #region Get/Set

    public TutorialArea Area
    {
        get { return m_Area; }
    }

    #endregion Get/Set
}
