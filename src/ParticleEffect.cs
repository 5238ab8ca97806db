using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays a set of serialized particle systems and reports completion after the longest system
/// duration.
/// </summary>
public class ParticleEffect : UiEffect
{
    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    [SerializeField]
    private List<ParticleSystem> m_Particles;

    private float m_Duration;

    #endregion

    /// <summary>
    ///     Indicates whether or not this effect is still playing
    /// </summary>
    public override bool IsPlaying
    {
        get
        {
            // True only while every system is playing. An empty list gives true.
            return !m_Particles.Exists((ParticleSystem p) => { return !p.isPlaying; });
        }
    }

    //*****************************************************************************
    // MonoBehaviour Methods
    //*****************************************************************************
    #region MonoBehaviour

    private void Awake()
    {
        // Max throws on an empty list, so at least one system must be assigned. For example,
        // durations 1.5 and 3 give a 3 second wait.
        m_Duration = m_Particles.Max((ParticleSystem p) => { return p.duration; });
    }

    #endregion

    //*****************************************************************************
    // Public Methods
    //*****************************************************************************
    #region Public

    /// <summary>
    ///     Play the particle effect
    /// </summary>
    /// <param name="callback">Post effect callback</param>
    public override void Play(Action callback = null)
    {
        // Activate all emitters
        m_Particles.ForEach((ParticleSystem p) => { p.SetActive(true); });

        // Play them
        m_Particles.ForEach((ParticleSystem p) => { p.Play(); });

        // Stop playing and wait
        StopAllCoroutines();
        // Earlier waits are cancelled first, so replaying does not fire an older callback.
        this.WaitFor(m_Duration, callback);
    }

    /// <summary>
    ///     Play the effect on loop
    /// </summary>
    public override void Loop()
    {
        // Loops by replaying from its own completion callback. The timing comes only from
        // m_Duration, not from whether the systems are actually still playing.
        Play(this.Loop);
    }

    /// <summary>
    ///     Stop playing the effect
    /// </summary>
    public override void Stop()
    {
        StopAllCoroutines();
        m_Particles.ForEach((ParticleSystem p) => { p.Stop(); });
        // Emitters are stopped before deactivation. Play activates them again.
        m_Particles.ForEach((ParticleSystem p) => { p.SetActive(false); });
    }

    #endregion
}
