using UnityEngine;

/// <summary>
/// The base for visual effect handlers which control particles and trails.
/// </summary>
public class EffectHandler : MonoBehaviour
{
    public float CleanTime
    {
        get { return m_CleanTime; }
    }

    [SerializeField]
    private float m_CleanTime;
    //--------------------------

    //------------------------

    private bool m_Stopping;
    //------------------------

    //------------------------

    /// <summary>
    /// Start playing any of the controlled visual effect particles.
    /// </summary>
    public virtual void Play()
    {
    }

    /// <summary>
    /// Stop playing any of the controlled visual effect particles.
    /// </summary>
    public virtual void Stop()
    {
        // Guarded so repeated Stop calls schedule only one Clean.
        if (!m_Stopping)
        {
            m_Stopping = true;
            // Clean runs after CleanTime seconds, letting particles and trails fade first; 0
            // cleans as soon as the wait ends.
            this.WaitFor(m_CleanTime, Clean);
        }
    }

    /// <summary>
    /// Safe destruction of the effect.
    /// </summary>
    public void Clean()
    {
        // Pending waits are cancelled before the object goes so none of them run on a destroyed
        // effect.
        StopAllCoroutines();
        Destroy(gameObject);
    }
}
