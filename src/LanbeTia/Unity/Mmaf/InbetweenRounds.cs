/*
 * Shows the between-rounds screen with the coach's picture, advice and a countdown. Begin
 * activates it and plays the enter animation, then runs a clock for the given duration. When time
 * is up the exit animation plays, the object is deactivated and the callback runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	[RequireComponent(typeof(AnimationPlayer))]
	public class InbetweenRounds : MonoBehaviour, ITransitionable
	{
		private AnimationPlayer m_Animation;
		private RectTransform m_Transform;
		private Image m_ImgCoach;
		private Text m_TxtAdvice;
		private Text m_TxtTime;

		private void Awake()
		{
			m_Transform = transform.ToRect();
			m_Animation = GetComponent<AnimationPlayer>();

			m_ImgCoach = m_Transform.FindComponent<Image>("Coach/ImgCoach");
			m_TxtAdvice = m_Transform.FindComponent<Text>("Coach/SpeechBubble/Txt");
			m_TxtTime = m_Transform.FindComponent<Text>("Title/Time/Txt");
		}
		/// <summary>
		/// Starts hidden until Begin activates it.
		/// </summary>
		private void Start() { m_Transform.SetActive(false); }

		public void Begin(FighterInfo coach, string advice, float duration, Action callback)
		{
			m_Transform.SetActive(true);

			// Set coach info.
			m_ImgCoach.LoadAndApplyIcon(coach.SpriteId, coach.LoadImage);
			m_TxtAdvice.text = advice;

			Transition(TransitionType.Enter, () => StartCoroutine(BeginClock(duration, callback)));
		}

		public void Transition(TransitionType type, Action callback) { Transition(type, TransitionDirection.None, callback); }
		public void Transition(TransitionType type, TransitionDirection direction, Action callback)
		{
			m_Animation.Play(type, direction, callback);
		}

		private IEnumerator BeginClock(float duration, Action callback)
		{
			float startTime = Time.time;
			float endTime = startTime + duration;

			// Measured with Time.time, so the countdown follows scaled game time; the label is
			// refreshed each frame, and a duration of zero or less goes straight to the exit.
			while(Time.time < endTime)
			{
				TimeSpan delta = TimeSpan.FromSeconds(endTime - Time.time);
				m_TxtTime.text = StringExtensions.ToString(delta, "ss:mm");
                yield return null;
            }

			Transition(TransitionType.Exit, () =>
			{
				m_Transform.SetActive(false);
				callback.AttemptInvoke();
			});
		}
	}
}
