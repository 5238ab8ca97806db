/*
 * Groups three serializable events, each raised with an Interaction, for the begin, hold and end
 * phases of one gesture. The fields are created inline so code can add listeners without null
 * checks.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class InteractionEvent : UnityEvent<Interaction> {}

[Serializable]
public class InteractionHandler
{
    [SerializeField]
    private InteractionEvent m_OnBegin = new InteractionEvent();
    public InteractionEvent Begin { get { return m_OnBegin; } }
    
    [SerializeField]
    private InteractionEvent m_OnHold = new InteractionEvent();
    public InteractionEvent Hold { get { return m_OnHold; } }
    
    [SerializeField]
    private InteractionEvent m_OnEnd = new InteractionEvent();
    public InteractionEvent End { get { return m_OnEnd; } }
    }
