/*
 * Base timed minigame. Initialise starts a countdown that is shortened by missing health,
 * subclasses raise a progress value toward a maximum, and Complete reports win or loss to the
 * callback and then destroys the object. When the timer expires, the round is reported as a loss.
 */
using System;
using UnityEngine;

public class CombatMinigame : MonoBehaviour
{
	// Priv
	private Action<bool> m_Callback;
	private AnimationPlayer m_Animation;

	// Prot
	protected State m_State;
	protected float m_CurrentValue;
	protected float m_MaxValue;

	// Inspector
	[SerializeField] private float m_BaseTime;
	[SerializeField] private float m_TimeReduction;

	// Prot
	protected Timer m_Timer;

	// New
	protected virtual void Awake()
	{
		// Timer
		m_Timer = new Timer(5f, () =>
		{
			OnTimerComplete();
		});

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

		// The int cast drops the remainder, so each full 10 points of missing health costs one
		// step; 35 missing with a reduction of 1 cuts a base of 10 to 7 seconds.
		float timeReduction = ((int) (healthMissing / 10f)) * m_TimeReduction;
		float timeMax = m_BaseTime - timeReduction;

		m_Timer.Initialise(timeMax);

		// The Play animation starts three seconds before the timer ends, which is at 4 seconds for
		// a 7 second limit.
		this.WaitFor(timeMax - 3f, () =>
		{
			if(m_Animation != null)
			{
				m_Animation.Play("Play", null);
			}
		});
	}

	protected virtual void OnTimerComplete()
	{
		StopAllCoroutines();
		m_Timer.Toggle(false);

		m_State = State.Lose;
		Complete();
	}

	protected virtual void IncreaseValue()
	{
		if(m_CurrentValue < m_MaxValue)
		{
			m_CurrentValue++;
		}

		// Win is set only when the maximum is reached exactly, and the state is not acted on here,
		// so subclasses decide when to call Complete.
		if(m_CurrentValue == m_MaxValue)
		{
			m_State = State.Win;
		}
	}

	protected void Complete()
	{
		if(m_Callback != null)
		{
			m_Callback(m_State == State.Win);
		}
		else
		{
			Debug.Log("Callback was null but finished cleaning up");
		}
		// Because the object is destroyed after the callback, each instance serves a single round.
		Destroy(this.gameObject);
	}

	// InternalData
	protected enum State { InProgress, Win, Lose }
}
