using System;
using UnityEngine;

/// <summary>
/// Base of the tweens: a component that runs for a set time, hands Step the eased progress from 0
/// to 1 each frame, and on the last frame steps to 1, removes itself and calls its callback.
/// </summary>
public abstract class Tween : MonoBehaviour
{
    private float m_Duration;
    private float m_Time;
    private EaseType m_Ease;
    private Action m_Callback;

    /// <summary>
    /// Adds a T to the object; the caller then gives it its target with T's Initialise, before the
    /// first frame runs.
    /// </summary>
    public static T Create<T>(GameObject go, float duration, EaseType ease, Action callback) where T : Tween
    {
        T tween = go.AddComponent<T>();
        tween.m_Duration = duration;
        tween.m_Ease = ease;
        tween.m_Callback = callback;
        return tween;
    }

    private void Update()
    {
        m_Time += Time.deltaTime;

        if (IsDone())
        {
            Step(1f);
            Stop();
            if (m_Callback != null)
            {
                m_Callback();
            }
        }
        else
        {
            Step(Easing.Ease(m_Ease, 0f, 1f, m_Time / m_Duration));
        }
    }

    /// <summary>
    /// Applies the progress t, 0 at the start and 1 at the end.
    /// </summary>
    protected abstract void Step(float t);

    protected virtual bool IsDone()
    {
        return m_Time >= m_Duration;
    }

    /// <summary>
    /// Removes the tween where it stands, without its callback.
    /// </summary>
    public void Stop()
    {
        enabled = false;
        Destroy(this);
    }
}
