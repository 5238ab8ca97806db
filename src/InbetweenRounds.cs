/*
 * Shows a coach portrait and advice between rounds with a countdown, then hides itself and reports
 * back. Begin activates the view, plays the enter animation and only then starts BeginClock.
 * BeginClock counts down, plays the exit animation, deactivates the view and invokes the caller's
 * callback. The view stays inactive from Start until Begin is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(AnimationPlayer))]
public class InbetweenRounds : MonoBehaviour, ITransitionable
{
    #region Private
    private AnimationPlayer m_Animation;
    private RectTransform m_Transform;

    private Image m_ImgCoach;
    private Text m_TxtAdvice;
    private Text m_TxtTime;
    #endregion

    void Awake()
    {
        m_Transform = transform.ToRect();
        m_Animation = GetComponent<AnimationPlayer>();

        m_ImgCoach = m_Transform.FindComponent<Image>("Coach/ImgCoach");
        m_TxtAdvice = m_Transform.FindComponent<Text>("Coach/SpeechBubble/Txt");
        m_TxtTime = m_Transform.FindComponent<Text>("Title/Time/Txt");
    }

    private void Start()
    {
        // Hidden at start, so the view appears only through Begin.
        m_Transform.SetActive(false);
    }

    /// <summary>
    /// Displays some advice on what to do in the
    /// coming round.
    /// </summary>
    public void Begin(FighterInfo coach, string advice, float duration, Action callback)
    {
        // Show the coach and his advice.
        m_Transform.SetActive(true);

        m_ImgCoach.LoadAndApplyIcon(coach.SpriteId, coach.LoadImage);
        m_TxtAdvice.text = advice;

        Transition(TransitionType.Enter, () => 
        {
            // Begin the timer.
            StartCoroutine(BeginClock(duration, callback));
        });
    }

    /// <summary>
    /// Animates into or out of the view.
    /// </summary>
    public void Transition(TransitionType type, Action callback)
    {
        // Same as the three-argument overload with no direction.
        Transition(type, TransitionDirection.None, callback);
    }

    /// <summary>
    /// Animates into or out of the view.
    /// </summary>
    public void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        m_Animation.Play(type, direction, callback);
    }

    private System.Collections.IEnumerator BeginClock(float duration, Action callback)
    {
        // Uses scaled game time, so a changed time scale stretches or shortens the countdown.
        float startTime = Time.time;
        float endTime = startTime + duration;

        while (Time.time < endTime)
        {
            // mm/ss
            System.TimeSpan delta = System.TimeSpan.FromSeconds(endTime - Time.time);
            // Shows the remaining minutes and seconds truncated, so 9.5 seconds left shows 00:09.
            m_TxtTime.text = delta.ToString(@"mm\:ss");
            yield return null;
        }

        Transition(TransitionType.Exit, () => 
        {
            // The callback runs only after the exit animation finishes and the view is hidden.
            m_Transform.SetActive(false);
            callback.AttemptInvoke();
        });
    }
}
