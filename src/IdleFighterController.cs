/*
 * Runs a random idle cycle for screen fighters using the ScreenIdle controller. After equipment
 * loads, BeginIdling returns to the base idle and waits three to six seconds before PlayNewIdle
 * picks a variation. Variations that do not loop return to idle on the next frame; looping ones
 * return after five to eight seconds.
 */
#region Using Statements
using System;
using UnityEngine;
#endregion

public class IdleFighterController : FighterController
{
	#region Extra Variables
	/// <summary>
	/// Indexed by the chosen variation type; each entry says whether that variation loops.
	/// </summary>
	private static readonly bool[] Loops = { true, false, true };
	#endregion

	#region Properties
	protected override AnimatorType ForcedAnimator
	{
		get { return AnimatorType.ScreenIdle; }
	}
	#endregion

	#region Library Functions
	public override void SetEquipment(CustomiseState equipment, Action callback = null)
	{
		base.SetEquipment(equipment, () =>
		{
			callback.AttemptInvoke();
			BeginIdling();
		});
	}

	protected void BeginIdling()
	{
		ResetAnimation();
		this.WaitFor(Utilities.GetRandom(3.0f, 6.0f), PlayNewIdle);
	}

	private void PlayNewIdle()
    {
		int index = Utilities.GetRandom(1, Loops.Length);

		if (m_Animator != null)
        {
			m_Animator.SetBool("idle", false);
			m_Animator.SetBool("left", Utilities.GetRandomBool());
			m_Animator.SetInteger("type", index);
		}

		// A non-looping variation only needs its trigger frame, so idling restarts right away.
		if (!Loops[index])
			this.WaitForFrame(BeginIdling);
        else
			this.WaitFor(Utilities.GetRandom(5.0f, 8.0f), BeginIdling);
	}

	public override void ResetAnimation()
    {
		if (m_Animator != null)
        {
			m_Animator.SetBool("idle", true);
			m_Animator.SetBool("left", false);
			m_Animator.SetInteger("type", 0);
		}
	}
	#endregion
}
