/*
 * Tween that interpolates a float from one value to another and passes each value to a handler.
 */
using System;

using UnityEngine;

public class ValueTween : Tween
{
    private Action<float> m_Handler;
    private float m_From;
    private float m_To;

    protected override void Step(float t)
    {
        if (m_Handler != null)
            m_Handler(Mathf.Lerp(m_From, m_To, t));
        else
            Debug.LogError("Handler is somehow null, on " + name, this);
    }

    /// <summary>
    /// A tween whose start and end are equal finishes straight away.
    /// </summary>
    protected override bool IsDone()
    {
        return base.IsDone() || m_From == m_To;
    }

    /// <summary>
    /// Call this before the tween steps, or Step logs an error because the handler is missing.
    /// </summary>
    public void Initialise(float from, float to, Action<float> handler)
    {
        m_Handler = handler;

        m_From = from;
        m_To = to;
    }
}
