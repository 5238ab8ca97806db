/*
 * Transition contract taking a type, a direction and a completion Action, plus an internal
 * IWakeable declaring ForceAwake.
 */
using System;
using LanbeTia.Unity.Mmaf;

public interface ITransitionable
{
	void Transition(TransitionType type, TransitionDirection direction, Action callback);
}

interface IWakeable
{ 
	void ForceAwake();
}
