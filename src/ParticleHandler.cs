using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A visual effect handler which controls the playing and stopping of a collection of particle effects.
/// </summary>
public class ParticleHandler : EffectHandler
{
    protected List<ParticleSystem> m_Systems;
    //-------------------------------------------

    //---------------------

    private void Awake()
    {
        // Gathered once at Awake, so systems added later are never played or stopped.
        m_Systems = GetComponentsInChildren<ParticleSystem>().ToList();
    }

    /// <summary>
    /// Begin the particles system(s).
    /// </summary>
    public override void Play()
    {
        m_Systems.ForEach(s => s.Play());
        base.Play();
    }

    /// <summary>
    /// Stop the particles system(s).
    /// </summary>
    public override void Stop()
    {
        m_Systems.ForEach(s => s.Stop());
        base.Stop();
    }

    /// <summary>
    /// Stops the effect and doesn't destroy.
    /// </summary>
    public void LongStop()
    {
        base.Stop();
    }
}
