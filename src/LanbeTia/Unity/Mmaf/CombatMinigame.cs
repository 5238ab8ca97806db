/*
 * Base for timed combat minigames: Initialise shortens the timer by missing health, subclasses
 * raise m_CurrentValue toward m_MaxValue, and Complete reports win or loss through the callback
 * and destroys the object. The timer advances in Update and calls OnTimerComplete, which marks a
 * loss.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class CombatMinigame : MonoBehaviour
	{
		protected enum State
		{
			InProgress,
			Win,
			Lose
		}

		private Action<bool> m_Callback;
		protected float m_CurrentValue;
		protected float m_MaxValue;
		
		[SerializeField] private float m_BaseTime;
		[SerializeField] private float m_TimeReduction;
		
		protected Timer m_Timer;
		
		private AnimationPlayer m_Animation;
		
		protected State m_State;

		protected virtual void Awake()
		{
			m_Timer = new Timer(5f, OnTimerComplete);
			m_Animation = GetComponent<AnimationPlayer>();
		}
		
		protected virtual void Start()
		{
			
		}
		
		protected virtual void Update()
		{
			m_Timer.Update(Time.deltaTime);
		}
		
		public virtual void Initialise(Action<bool> callback, float healthMissing, ExtraMoveInfo info)
		{
			m_State = State.InProgress;
			
			m_Callback = callback;
			
			// Every full 10 missing health removes m_TimeReduction seconds: healthMissing 37, base
			// time 10 and reduction 0.5 give 10 - 3*0.5 = 8.5 seconds, with "Play" starting at
			// 5.5.
			var damage = ((int)(healthMissing / 10f)) * m_TimeReduction;
			
			var time = m_BaseTime - damage;
			
			m_Timer.Initialise(time);
			
			this.WaitFor(time - 3, () =>
			{
				if(m_Animation != null)
					m_Animation.Play("Play");
			});
		}
		
		protected virtual void OnTimerComplete()
		{
			// Cancels coroutines started on this behaviour before the loss is reported.
			StopAllCoroutines();
			
			m_Timer.Toggle(false);
			m_State = State.Lose;
			
			Complete();
		}
		
		protected virtual void IncreaseValue()
		{
			if(m_CurrentValue < m_MaxValue)
				m_CurrentValue++;
			
			if(m_CurrentValue == m_MaxValue)
				m_State = State.Win;
		}
		
		protected void Complete()
		{
			if(m_Callback != null)
				m_Callback(m_State == State.Win);
			else
				Debug.Log("Callback was null but finished cleaning up");
			
			Destroy(gameObject);
		}
	}
}
