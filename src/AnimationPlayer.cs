/*
 * Drives an Animator by firing named trigger parameters and reports when each one finishes. The
 * Play overloads turn a transition type and direction into a trigger name. The string overload
 * then checks that name against the cached parameter list and fires it. It waits one frame, then
 * waits the length of the state entered on layer 0, before clearing IsPlaying and invoking the
 * callback. When the trigger can't fire, animations are frozen and the callback runs at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationPlayer : MonoBehaviour
{
    /// <summary>
    /// Names that can be fired as triggers; empty when no controller is assigned, so every Play
    /// then takes the fallback branch.
    /// </summary>
    private List<AnimatorControllerParameter> m_Parameters;
    
    private Animator m_Animator;
    
    public bool IsPlaying { get; private set; }
    
	private void Awake()
    {
        m_Animator = GetComponent<Animator>();

        if(m_Animator.runtimeAnimatorController != null)
        {
            // Parameters are cached here; SetController refreshes them.
            m_Parameters = m_Animator.parameters.ToList();
        }
        else
        {
            m_Parameters = new List<AnimatorControllerParameter>();
        }
    }

    public void Play(TransitionType type, TransitionDirection dir, Action callback = null)
    {
        // For type Fade and direction In, the trigger tried first is "FadeIn"; Instant gives
        // "FadeInstant" instead, and a name not in the list falls back to plain "Fade".
        var name = type.ToString() + dir.ToString();

        if(dir == TransitionDirection.Instant)
        {
            name = type.ToString() + "Instant";
        }
        
        if(!ContainsParameter(name))
        {
            name = type.ToString();
        }
        
        Play(name, callback);
    }

    public void Play(TransitionType type, Action callback = null)
    {
        Play(type.ToString(), callback);
    }
    
    public void Play(string name, Action callback = null)
    {
        if(gameObject.activeInHierarchy && m_Animator.runtimeAnimatorController != null && ContainsParameter(name))
        {
            // Restores speed in case StopAnimations froze the animator at 0.
            m_Animator.speed = 1f;
            m_Animator.SetTrigger(name);
            IsPlaying = true;

            StopAllCoroutines();
            // The state info is read a frame later so the animator has had an update in which to
            // enter the triggered state; read at once it would give the old state's length.
            this.WaitForFrame(() =>
            {
                var state = m_Animator.GetCurrentAnimatorStateInfo(0);
                this.WaitFor(state.length, () =>
                {
                    IsPlaying = false;
                    callback.AttemptInvoke();
                });
            });
        }
        else
        {
	        // Callers still get their callback even when nothing could play.
	        StopAnimations();
            callback.AttemptInvoke();
        }
    }
    
    public void Play(float delay, string name, Action callback = null)
    {
        this.WaitFor(delay, () =>
        {
            Play(name, callback);
        });
    }

    public void SetController(RuntimeAnimatorController controller)
    {
        m_Animator.runtimeAnimatorController = controller;
        m_Parameters = controller != null ? new List<AnimatorControllerParameter>(m_Animator.parameters) : new List<AnimatorControllerParameter>();
    }
    
    public void StopAnimations()
    {
        IsPlaying = false;
        
        // Speed 0 freezes the animator on its current pose.
        m_Animator.speed = 0f;
        StopAllCoroutines();
    }

    private bool ContainsParameter(string name)
    {
        return m_Parameters.Exists(p => p.name == name);
    }
}
