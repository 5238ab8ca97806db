/*
 * Holds the serialized hooks for an interaction's begin, hold and end phases. It also tracks one
 * pointer interaction with a button over time. OnPointerDown records the start position and time,
 * OnPointerHold and OnPointerUp update the current position, step delta and totals, and OnRelease
 * clears the on-button flags. Time uses realtimeSinceStartup, so totals ignore Time.timeScale.
 */
using UnityEngine;

using System;
using UnityEngine.Events;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class InteractionEvent : UnityEvent<Interaction>
	{
		
	}

	[Serializable]
	public class InteractionHandler
	{
		/// <summary>
		/// The events are exposed read-only, so listeners can be added but the serialized instances
		/// cannot be replaced.
		/// </summary>
		public InteractionEvent Begin { get { return m_OnBegin; } }

		public InteractionEvent Hold { get { return m_OnHold; } }

		public InteractionEvent End { get { return m_OnEnd; } }

		[SerializeField]
		private InteractionEvent m_OnBegin = new InteractionEvent();
		[SerializeField]
		private InteractionEvent m_OnHold = new InteractionEvent();
		[SerializeField]
		private InteractionEvent m_OnEnd = new InteractionEvent();
	}

	public class Interaction
	{
		public RectTransform Transform { get; private set; }

		public RectButton Button { get; private set; }

		public Vector2 TotalDeltaPos { get; private set; }

		public Vector2 CurrentPos { get; private set; }

		public Vector2 DeltaPos { get; private set; }

		public Vector2 StartPos { get; private set; }

		public float TotalDeltaTime { get; private set; }

		public float StartTime { get; private set; }

		public bool WasOnButton { get; private set; }

		public bool IsOnButton { get; private set; }

		public Interaction(RectTransform transform, RectButton button)
		{
			Transform = transform;
			Button = button;
		}

		public void OnPointerDown()
		{
			// WasOnButton is set only here and cleared only in OnRelease, so it marks an
			// interaction that began on the button.
			WasOnButton = true;
			IsOnButton = true;

			StartPos = MonoSingleton<Game>.Instance.GetInputPosition();
			StartTime = Time.realtimeSinceStartup;

			// At press time newPos equals StartPos and newTime equals StartTime, so both totals
			// are zero.
			ComputeDeltas(StartPos, StartTime);
		}

		public void OnPointerHold(bool hitButton)
		{
			IsOnButton = hitButton;
			ComputeDeltas(MonoSingleton<Game>.Instance.GetInputPosition(), Time.realtimeSinceStartup);
		}

		public void OnPointerUp(bool hitButton)
		{
			// Release updates the same fields as a hold; the flags stay set until OnRelease.
			OnPointerHold (hitButton);
		}

		public void OnRelease(){
			WasOnButton = false;
			IsOnButton = false;
		}

		private void ComputeDeltas(Vector2 newPos, float newTime)
		{
			// Totals are measured from the press. DeltaPos is measured from the previous update,
			// e.g. start (10,10), last (30,10), now (35,12) gives TotalDeltaPos (25,2) and
			// DeltaPos (5,2).
			TotalDeltaTime = newTime - StartTime;
			TotalDeltaPos = newPos - StartPos;

			DeltaPos = newPos - CurrentPos;

			CurrentPos = newPos;
		}
	}
}
