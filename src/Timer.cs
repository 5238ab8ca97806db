using System;

public class Timer
{
    /// <summary>
    /// Defaults to a no-op so Complete() needs no null check. The callback constructor replaces it,
    /// so that callback must not be null.
    /// </summary>
    public event Action Complete = () => { };

    private float m_CurrentTime;
    private bool m_Paused;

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
    
    /// <summary>
    /// Timers start disabled; Update does nothing until Toggle(true).
    /// </summary>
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
            // Once the duration is reached, time stops advancing and Complete fires on every
            // Update until Reset, Pause or disable.
            if(m_CurrentTime >= Duration)
            {
                Complete();
            }
            else
            {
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
        // A zero duration returns 1 here, so there is no division by zero.
        if(m_CurrentTime >= Duration)
            return 1f;
        
        return m_CurrentTime / Duration;
    }

    public float GetTimeLeft()
    {
        if(m_CurrentTime >= Duration)
            return 0f;
        
        return Duration - m_CurrentTime;
    }
}
