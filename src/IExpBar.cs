/*
 * Experience-bar contract that awards, animates and refreshes exp, raising OnLevelUp with an
 * Action argument.
 */
using System;

public interface IExpBar
{
	int Exp { get; }

	void AwardExpToFighter(int exp);
	void Refresh();
	void AnimateExp(int exp, Action callback);
	void StopAnimating();

	event Action<Action> OnLevelUp;
}
