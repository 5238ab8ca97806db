/// <summary>
/// None is zero; eight effects follow, numbered 1 to 8.
/// </summary>
public enum TutorialEffect
{
	None, Cards, Lock, Secondaries, CardStaminas, CardValues, CardTargets, Health, Stamina
}
