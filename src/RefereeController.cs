/*
 * Drives the referee through integer State values. State 4 snaps to the start and 1 walks in, then
 * resets to the default once that clip ends. State 5 idles for a decision, while 2 and 3 raise the
 * left or right arm.
 */
#region Using Statements
using UnityEngine;
using System.Collections;
#endregion

public class RefereeController : FighterController
{
	#region Library Functions
	public void SnapToStart()
    {
		SetState(4);
	}

	public void StartFight()
    {
		SetState(1);
		StartCoroutine(OnWalkinDone());
	}

	private IEnumerator OnWalkinDone()
    {
        // Give the anim state machine a chance to advance to new state...
        yield return new WaitForEndOfFrame();
				
		if (m_Animator != null)
		{
			AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
			float time = info.length;

			yield return new WaitForSeconds(time);
		}

		ResetAnimation();
	}

	public void DescisionIdle()
    {
		// Stops a pending walk-in completion, so it cannot reset the animation over the decision
		// idle.
		StopAllCoroutines();
		SetState(5);
	}

	public void RaiseLeft()
    {
		SetState(2);
	}

	public void RaiseRight()
    {
		SetState(3);
	}
	#endregion
}
