/*
 * Holds serialized tutorial step data set in the inspector and exposed read-only: buttons to
 * activate, effects with an effect delay and a lock delay, an optional arrow with position and
 * anchor bounds, and a persistence flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



[Serializable]
public class TutorialEvent : Tutorial
{
    #region Data

    /// <summary>
    /// Both list fields default to null, so readers of ActiveButtons and Effects should expect null
    /// unless serialization fills them.
    /// </summary>
    [SerializeField]
    private List<TutorialButton> m_ActiveButtons = null;

    [SerializeField]
    private List<TutorialEffect> m_Effects = null;

    [SerializeField]
    private float m_EffectDelay = 0;

    [SerializeField]
    private float m_LockEffectDelay = 0;

    [SerializeField]
    private bool m_ArrowEnabled = false;

    /// <summary>
    /// The arrow position and both anchors go with ArrowEnabled, and all three default to zero.
    /// </summary>
    [SerializeField]
    private Vector2 m_ArrowPosition = Vector2.zero;

    [SerializeField]
    private Vector2 m_ArrowAnchorMin = Vector2.zero;

    [SerializeField]
    private Vector2 m_ArrowAnchorMax = Vector2.zero;

    [SerializeField]
    private bool m_IncreasePersistence = false;

    public List<TutorialButton> ActiveButtons
    {
        get { return m_ActiveButtons; }
    }

    public List<TutorialEffect> Effects
    {
        get { return m_Effects; }
    }

    public float EffectDelay
    {
        get { return m_EffectDelay; }
    }

    public float LockEffectDelay
    {
        get { return m_LockEffectDelay; }
    }

    public bool ArrowEnabled
    {
        get { return m_ArrowEnabled; }
    }

    public Vector2 ArrowPosition
    {
        get { return m_ArrowPosition; }
    }

    public Vector2 ArrowAnchorMin
    {
        get { return m_ArrowAnchorMin; }
    }

    public Vector2 ArrowAnchorMax
    {
        get { return m_ArrowAnchorMax; }
    }

    public bool IncreasePersistence
    {
        get { return m_IncreasePersistence; }
    }

    #endregion Data
}
