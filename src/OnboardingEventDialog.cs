/*
 * Tutorial standalone dialog whose close hook is overridden to do nothing.
 */
using UnityEngine;


public class OnboardingEventDialog : TutorialStandaloneDialog
{
	protected override void DialogClosed()
	{
	}

}
