using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Handles a "toast". A toast is a dismissable animation usually involving text.
/// Pressing the toast will take the user to the source of that animation so that they
/// can respond to it. E.g., a support ticket would ask the user to check
/// the message centre.
/// </summary>
[RequireComponent(typeof(AnimationPlayer))]
public class Toast : MonoBehaviour
{
	public event Action Cooked = () => { };
	public const float CookTime = 4f;

	private AnimationPlayer m_Animation;
	private bool m_Dismissing = false;

	protected virtual void Awake()
	{
		m_Animation = GetComponent<AnimationPlayer>();
	}

	public void Pop()
	{
		m_Animation.Play("Pop");
        // Dismisses whichever toast is current once the cook time has passed, not just this one.
        this.WaitFor(CookTime, PrefabSingleton<Toaster>.Instance.DismissToast);
	}

	public void Dismiss()
	{
		// Later dismiss requests are ignored, so Cooked fires at most once per toast.
		if(m_Dismissing == false)
		{
			m_Animation.Play("Dismiss", Cooked);
			m_Dismissing = true;
		}
	}

	public void OnBtnDrag(Interaction eventData)
	{
		Direction dir = ScrollUtility.GetDirection(eventData.TotalDeltaPos);

		// Only a rightward swipe dismisses; other directions are ignored.
		if(dir == Direction.Right)
		{
            // The toast has been dragged out of place.
            PrefabSingleton<Toaster>.Instance.DismissToast();
		}
	}

	public virtual void OnBtnTap(Interaction eventData)
	{
        // Go to the cause of the toast.
        PrefabSingleton<Toaster>.Instance.DismissToast();
	}
}
