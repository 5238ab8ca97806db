using UnityEngine;

/// <summary>
/// Handles an animation followed by a destruction.
/// </summary>
public class AnimatedDestroyer : EffectHandler
{
    [SerializeField]
    private ParticleSystem m_Particle;
    private AnimationPlayer m_Player;
    //----------------------------------------------------

    //------------------------

    #region Unity
    public override void Play()
    {
        // Show and Destroy are expected to be fired as events from the "Motion" animation clip.
        m_Player.Play("Motion", null);
    }

    private void Awake()
    {
        m_Player = transform.GetComponent<AnimationPlayer>();
    }
    #endregion
    //------------------------

    #region Animation
    /// <summary>
    /// Called within the animation.
    /// </summary>
    public void Show()
    {
        if (m_Particle != null)
            m_Particle.Play();
    }

    /// <summary>
    /// Called within the animation.
    /// </summary>
    public void Destroy()
    {
        Stop();
    }
    #endregion
    //------------------------

    //------------------------

    //------------------------
}
