using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Handler which controls the stopping and starting of attached trail renderers.
/// </summary>
public class TrailHandler : EffectHandler
{
    private List<TrailRenderer> m_Trails;
    //-------------------------------------------

    //---------------------

    private void Awake()
    {
        m_Trails = GetComponentsInChildren<TrailRenderer>().ToList();
    }

    /// <summary>
    /// Stop the trails.
    /// </summary>
    public override void Stop()
    {
        // Disabling trails hides them at once; the object stays until CleanTime passes.
        m_Trails.ForEach(t => t.enabled = false);
        base.Stop();
    }
}
