using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Particle effect handler set to be extra visually pleasing using two stages of particle effects.
/// The remaining 2 are created as visual feedback for when you do it.
/// </summary>
public class TwoStageParticleHandler : EffectHandler
{
    [SerializeField]
    private List<ParticleHandler> m_Handlers;
    //------------------------

    private int m_Index;
    private bool m_Forced;
    //------------------------

    /// <summary>
    /// Begin the next phase of particle effects.
    /// </summary>
    public override void Play()
    {
        // Each Play moves on one stage: it starts the current handler and stops the previous one;
        // once all have played, further calls do nothing.
        if (m_Index < m_Handlers.Count)
        {
            // Basically just keep going until all are done :p
            m_Handlers[m_Index].Play();
            // Stop runs before the increment, so it acts on the stage before this one.
            Stop();
            m_Index++;
        }
    }

    /// <summary>
    /// Only after the current effect has completed will the next one play.
    /// </summary>
    public override void Stop()
    {
        if (m_Index - 1 >= 0 && m_Index - 1 < m_Handlers.Count && m_Handlers[m_Index - 1] != null)
        {
            m_Handlers[m_Index - 1].Stop();
        }

        // Only after the last stage has started does the handler itself clean up.
        if (m_Index >= m_Handlers.Count)
        {
            if (m_Forced)
            {
                for (int i = 0; i < m_Handlers.Count; i++)
                {
                    if (m_Handlers[i] != null)
                        m_Handlers[i].Stop();
                }
            }
            base.Stop();
        }
    }

    /// <summary>
    /// Skips the particle animations to the last. Evades and submission regain.
    /// </summary>
    public void ForceStop()
    {
        m_Forced = true;
        m_Handlers[m_Handlers.Count - 1].Play();
        // The index is fixed at 3, not the handler count, so this finishes only when the list
        // holds at most 3 handlers.
        m_Index = 3;
        Stop();
    }
}
