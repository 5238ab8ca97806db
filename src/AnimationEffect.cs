/*
 * Wraps an AnimationPlayer on the same object so a UI effect can play named clips, loop, run
 * enter/exit transitions and fire code on named animation events. Play and Loop go through
 * PlayCustom, which activates the object before starting a clip. Handlers registered by trigger
 * name are held in a dictionary and run when OnAnimationEvent receives that name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

[RequireComponent(typeof(AnimationPlayer))]
public class AnimationEffect : UiEffect, ITransitionable
{
  [SerializeField]
  private List<Image> m_ImagesToReplace;

  private AnimationPlayer m_Animation;

  /// <summary>
  /// Maps a trigger name to one multicast delegate that holds every handler registered under that
  /// name.
  /// </summary>
  private Dictionary<string, Action> m_Events = new Dictionary<string, Action>();



  public override bool IsPlaying
  {
    get { return m_Animation.IsPlaying; }
  }



  private void Awake()
  {
    m_Animation = GetComponent<AnimationPlayer>();
  }



  public void PlayCustom(string name, Action callback = null)
  {
    this.SetActive(true);
    m_Animation.Play(name, callback);
  }



  public override void Play(Action callback = null)
  {
    PlayCustom("Play", () =>
    {
      if (DestroyOnComplete)
      {
        Destroy(gameObject);
        // Unity defers Destroy to the end of the frame, so Stop still reaches the live
        // AnimationPlayer here.
        Stop();
      }

      callback.AttemptInvoke();
    });
  }



  public override void Loop()
  {
    PlayCustom("Loop");
  }



  public void Transition(TransitionType type, TransitionDirection direction, Action callback)
  {
    m_Animation.Play(type, direction, callback);
  }



  public override void Stop()
  {
    m_Animation.StopAnimations();
  }



  public void ReplaceSprite(Sprite sprite)
  {
    m_ImagesToReplace.ForEach(img => { img.sprite = sprite; });
  }



  public void RegisterEvent(string triggerName, Action callback)
  {
    if (!m_Events.ContainsKey(triggerName))
    {
      m_Events.Add(triggerName, callback);
    }
    else
    {
      // A repeated name combines the handler into the existing delegate, so one trigger can run
      // several callbacks in order of registration.
      m_Events[triggerName] += callback;
    }
  }



  public void RemoveEvents(string triggerName)
  {
    if (m_Events.ContainsKey(triggerName))
    {
      // Drops every handler under the name at once, not just one.
      m_Events.Remove(triggerName);
    }
  }



  public void OnAnimationEvent(string triggerName)
  {
    // Names with no registered handlers are ignored.
    if (m_Events.ContainsKey(triggerName))
    {
      m_Events[triggerName]();
    }
  }
}
