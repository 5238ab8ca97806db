using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Plays certain events based on the state of the fight
	/// </summary>
	public class ComboEffect : UiEffect
	{
    private List<AnimationEffect> m_Animations;
    private List<ParticleEffect> m_Particles;

    /////////////////
    // PROPERTIES
    /////////////////

    public override bool IsPlaying
    {
      // This is true only while every child animation and particle effect is playing; with no
      // children at all it is also true.
      get 
      {
        if (m_Animations.Exists(fx => !fx.IsPlaying)) { return false; }
        if (m_Particles.Exists(fx => !fx.IsPlaying)) { return false; }
        return true;
      }
    }

    /////////////////
    // OVERRIDES 
    /////////////////

    private void Awake()
    {
      m_Animations = GetComponentsInChildren<AnimationEffect>().ToList();
      m_Particles = GetComponentsInChildren<ParticleEffect>().ToList();
    }

    /////////////////
    // EFFECTS 
    /////////////////

    /// <summary>
    /// Plays a custom effect
    /// </summary>
    public void PlayCustom(string name, Action callback = null)
    {
      this.SetActive(true);

      // The callback fires after every child animation has reported completion.
      Task task = new Task(m_Animations.Count, callback);

      m_Animations.ForEach(fx =>
      {
        fx.PlayCustom(name, task.Increment);
      });
    }

    /// <summary>
    /// Plays the animation
    /// </summary>
    public override void Play(Action callback = null)
    {
      // each array is an independent task
      Task mainTask = new Task(2, callback);
      
      // play animations
      PlayCustom("Play", mainTask.Increment);

      // play particles
      Task particleTask = new Task(m_Particles.Count, mainTask.Increment);

      m_Particles.ForEach(fx =>
      {
        fx.Play(particleTask.Increment);
      });
    }

    /// <summary>
    /// Loop the animation
    /// </summary>
    public override void Loop()
    {
      // Each completed play calls Loop again, which carries the effect on to its next cycle.
      Play(Loop);
    }

    /// <summary>
    /// Stop the sequence
    /// </summary>
    public override void Stop()
    {
      // Coroutines are stopped before the children, so no pending step can restart an effect after
      // it is stopped.
      StopAllCoroutines();

      // stop this effect
      m_Animations.ForEach(fx => fx.Stop());
      m_Particles.ForEach(fx => fx.Stop());
    }

    /// <summary>
    /// Binds the event to the triggerable event 
    /// </summary>
    public void RegisterEvent(string triggerName, Action callback)
    {
      // it's impossible for more than one particle effect to be the 'mover', so apply to all animations
      m_Animations.ForEach(fx => fx.RegisterEvent(triggerName, callback));
    }

    /// <summary>
    /// Removes all events from this effect
    /// </summary>
    public void RemoveEvents(string triggerName)
    {
      m_Animations.ForEach(fx => fx.RemoveEvents(triggerName));
    }

    public void ReplaceSprite(Sprite sprite)
    {
      m_Animations.ForEach(fx => fx.ReplaceSprite(sprite));
    }
  }
}
