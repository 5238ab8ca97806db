using System;
using System.Collections.Generic;

/// <summary>
/// Groups every AnimationEffect and ParticleEffect under this object so they can be played, stopped
/// and tracked as one effect.
/// </summary>
public class ComboEffect : UiEffect
{
    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    private List<AnimationEffect> m_Animations;
    private List<ParticleEffect> m_Particles;

    #endregion

    /// <summary>
    ///     Indicates whether or not this effect is still playing
    /// </summary>
    public override bool IsPlaying
    {
        get
        {
            // If any animation returns false, we are done
            if (m_Animations.Exists((AnimationEffect fx) => { return !fx.IsPlaying; }))
            {
                return false;
            }

            // Same for particles
            if (m_Particles.Exists((ParticleEffect fx) => { return !fx.IsPlaying; }))
            {
                return false;
            }

            // Otherwise, everything is still playing
            return true;
        }
    }

    //*****************************************************************************
    // MonoBehaviour Methods
    //*****************************************************************************
    #region MonoBehaviour

    /// <summary>
    ///     [Unity] Called when script is being loaded
    /// </summary>
    private void Awake()
    {
        // Collect the contained effects
        m_Animations = GetComponentsInChildren<AnimationEffect>().ToList();
        // The children are collected once, in Awake. Effects added under this object later are not
        // included.
        m_Particles = GetComponentsInChildren<ParticleEffect>().ToList();
    }

    #endregion

    //*****************************************************************************
    // Public Methods
    //*****************************************************************************
    #region Public

    /// <summary>
    ///     Play the combo
    /// </summary>
    /// <param name="callback">Post combo callback</param>
    public void PlayCustom(string name, Action callback = null)
    {
        // The object is activated before the children play, so their coroutines and animations can
        // run.
        this.SetActive(true);

        // We're going to play multiple animations, so wait for them all to complete
        Task task = new Task(m_Animations.Count, callback);

        // Run the animations
        m_Animations.ForEach((AnimationEffect fx) =>
        {
            fx.PlayCustom(name, task.Increment);
        });
    }

    /// <summary>
    ///     Play the combo
    /// </summary>
    /// <param name="callback">Post combo callback</param>
    public override void Play(Action callback = null)
    {
        // We're going to play animations and particles, so wait for both to complete
        Task task = new Task(2, callback);

        // Run the animations
        PlayCustom("Play", task.Increment);

        // Run the particles
        Task particleTask = new Task(m_Particles.Count, task.Increment);
        // The particles get their own counter, so the outer task sees a single Increment from them
        // however many emitters there are.
        m_Particles.ForEach((ParticleEffect fx) =>
        {
            fx.Play(particleTask.Increment);
        });
    }

    /// <summary>
    ///     Play the effect on loop
    /// </summary>
    public override void Loop()
    {
        // Each finished play starts the next one, so the loop runs until Stop cancels it.
        Play(this.Loop);
    }

    /// <summary>
    ///     Stop playing the effect
    /// </summary>
    public override void Stop()
    {
        // Cancels coroutines this component started, such as pending waits, before stopping the
        // children.
        StopAllCoroutines();
        m_Animations.ForEach((AnimationEffect fx) => { fx.Stop(); });
        m_Particles.ForEach((ParticleEffect fx) => { fx.Stop(); });
    }

    /// <summary>
    ///     Register for custom event triggers on all contained effects
    /// </summary>
    /// <param name="triggerName">Name of the trigger</param>
    /// <param name="callback">Action to call when event is hit</param>
    public void RegisterEvent(string triggerName, Action callback)
    {
        m_Animations.ForEach((AnimationEffect fx) =>
        {
            fx.RegisterEvent(triggerName, callback);
        });
    }

    /// <summary>
    ///     Deregister all events from the contained effects
    /// </summary>
    /// <param name="triggerName">Name of the trigger</param>
    public void RemoveEvents(string triggerName)
    {
        m_Animations.ForEach((AnimationEffect fx) =>
        {
            fx.RemoveEvents(triggerName);
        });
    }

    /// <summary>
    ///     Replace the default sprite on all contained effects
    /// </summary>
    /// <param name="sprite">Sprite to use</param>
    public void ReplaceSprite(UnityEngine.Sprite sprite)
    {
        m_Animations.ForEach((AnimationEffect fx) =>
        {
            fx.ReplaceSprite(sprite);
        });
    }

    #endregion
}
