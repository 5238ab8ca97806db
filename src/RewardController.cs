/*
 * Rewards-screen fighter that celebrates in a loop when IsWinner is set. Update detects the first
 * frame the animator has a controller. Loop then waits a random number of lengths of the current
 * clip, sets a random celebration State, waits for that clip to end and repeats.
 */
#region Using Statements

using UnityEngine;
using System;
using System.Collections;

#endregion

public class RewardController : FighterController
{
	#region Member Variables

	/// <summary>
	/// Ensures the celebration loop is started only once.
	/// </summary>
	private bool m_Loaded;
	#endregion

	#region Properties

	protected override AnimatorType ForcedAnimator
	{
		get { return AnimatorType.Rewards; }
	}

	public bool IsWinner { get; set; }
	#endregion

	#region Monobehaviour Functions

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Update()
	{
		base.Update();

		if (!m_Loaded && m_Animator != null && m_Animator.runtimeAnimatorController != null)
        {
			m_Loaded = true;

			// IsWinner has to be set before the controller arrives; setting it later does not
			// start the loop.
			if (IsWinner) Loop();
		}
	}
	#endregion

	#region Library Functions

	private void Loop()
	{
		StartCoroutine(OnAnimationLooped(Utilities.GetRandom(1, 8), () =>
		{
			SetState(Utilities.GetRandom(1, 3));
			StartCoroutine(OnAnimationFinished(Loop));
		}));
	}

	private IEnumerator OnAnimationFinished(Action callback)
	{
		// Give the anim state machine a chance to advance to new state...
		yield return new WaitForEndOfFrame();

		AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
		float time = info.length;

		// Friction (0.1) is reused here as an extra 0.1-second margin.
		yield return new WaitForSeconds(time + Friction);

		callback.AttemptInvoke();
	}

	private IEnumerator OnAnimationLooped(int amount, Action callback)
	{
		// Give the anim state machine a chance to advance to new state...
		yield return new WaitForEndOfFrame();

		AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
		// Example: a 2-second clip with amount 3 waits 6.1 seconds.
		float time = info.length * amount;

		yield return new WaitForSeconds(time + Friction);

		callback.AttemptInvoke();
	}
	#endregion
}
