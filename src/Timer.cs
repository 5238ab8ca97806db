/*
 * Counts up by the delta passed to Update while enabled and not paused, and raises Complete once
 * the count reaches Duration. A new timer is not enabled, so Toggle(true) must be called before it
 * advances. The time-left strings cache the last whole unit shown so they can skip rebuilding.
 */
using System;

public class Timer
{
    /// <summary>
    /// Constructors taking a callback replace this empty handler, and ClearEvents restores one.
    /// </summary>
    public event Action Complete = () => { };

    private float m_CurrentTime;
    private bool m_Paused;
    /// <summary>
    /// -1 means nothing has been shown yet, so the first format call always builds a string.
    /// </summary>
    private int m_ShownTime = -1;

    public Timer(float duration, Action callback)
        : this(callback)
    {
        Initialise(duration);
    }

    public Timer(Action callback)
    {
        Complete = callback;
    }
    
    public Timer(float length)
    {
        Initialise(length);
    }
    
    public bool IsEnabled
    {
        get;
        private set;
    }

    public float Duration
    {
        get;
        private set;
    }
    
    public void Initialise(float length)
    {
        Duration = length;
        
        Reset();
    }

    public virtual void Update(float deltaTime)
    {
        if(IsEnabled && m_Paused == false)
        {
            // Once the duration is reached, Complete is raised on every later Update until the
            // timer is reset, disabled or paused.
            if(m_CurrentTime >= Duration)
            {
                Complete();
            }
            else
            {
                // Time only advances while it is below Duration, so Complete fires on the Update
                // after the one that crossed it.
                m_CurrentTime += deltaTime;
            }
        }
    }

    public void Toggle(bool state)
    {
        IsEnabled = state;
    }
    
    public void Pause()
    {
        m_Paused = true;
    }
    
    public void Resume()
    {
        m_Paused = false;
    }
    
    public void Reset()
    {
        m_CurrentTime = 0f;
    }

    public void ClearEvents()
    {
        Complete = () => { };
    }

    public float GetNormalisedTime()
    {
        // A Duration of 0 returns 1 here, so the division below is never by zero.
        if(m_CurrentTime >= Duration)
            return 1f;
        
        return m_CurrentTime / Duration;
    }

    public float GetCurrentTime()
    {
        return m_CurrentTime;
    }

    /// <summary>
    /// The time left as "hh:mm:ss". While the whole second shown is unchanged the caller's current
    /// text is handed back, so the string is not rebuilt every frame.
    /// </summary>
    public string GetHourMinuteSecondString(string current)
    {
        return GetTimeLeftString(current, 1, "hh:mm:ss");
    }

    /// <summary>
    /// The time left as seconds and hundredths, "ss:mm", rebuilt only when the hundredth changes.
    /// </summary>
    public string GetSecondMillisecondString(string current)
    {
        return GetTimeLeftString(current, 100, "ss:mm");
    }

    private string GetTimeLeftString(string current, int unitsPerSecond, string format)
    {
        // For example, 12.345 seconds left at 100 units per second gives 1234, so the text changes
        // every hundredth of a second.
        var shown = (int)(GetTimeLeft() * unitsPerSecond);
        // A null current always forces a rebuild.
        if (shown == m_ShownTime && current != null)
            return current;

        m_ShownTime = shown;
        return StringExtensions.ToString(TimeSpan.FromSeconds((double)shown / unitsPerSecond), format);
    }

    public float GetTimeLeft()
    {
        if(m_CurrentTime >= Duration)
            return 0f;
        
        return Duration - m_CurrentTime;
    }
}
