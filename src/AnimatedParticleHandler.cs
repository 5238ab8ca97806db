using UnityEngine;

/// <summary>
/// Particle effect handler which are controlled using an animation (bump/strike).
/// </summary>
public class AnimatedParticleHandler : EffectHandler
{
    [SerializeField]
    private ParticleSystem m_Particle;
    private AnimationPlayer m_Player;
    //----------------------------------------------------

    //------------------------

    #region Unity
    public override void Play()
    {
        // Show is expected to be fired from the "Motion" clip; this handler never stops itself.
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
    #endregion
    //------------------------

    //------------------------
}
