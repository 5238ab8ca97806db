/*
 * Plays a camera animation by putting an override controller on the Animator and firing its Play
 * trigger, then invokes the callback once the current clip's length has passed.
 */
using System;
using System.Collections;

using UnityEngine;

public class AnimatedCamera : MonoBehaviour
{
	private Animator m_Animator;

	void Awake()
	{
		m_Animator = transform.GetComponent<Animator>();
	}

	public void Play(AnimatorOverrideController newController,Action callback)
	{
		m_Animator.runtimeAnimatorController = newController;
		m_Animator.SetTrigger( "Play" );
		
		StartCoroutine ( Play ( callback ));
	}
	
	IEnumerator Play( Action callback )
	{
		//wait while the options load which will be checking next frame.
		yield return new WaitForEndOfFrame();
		
		// Layer 0's state is read only after the end-of-frame wait, and its length sets how long
		// to wait before the callback.
		AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo( 0 );
		float time = info.length;
		yield return new WaitForSeconds (time);
		
		callback.AttemptInvoke();
	}
}
