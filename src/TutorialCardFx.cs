/// <summary>
/// Five card effects numbered 0 to 4, Value being the default.
/// </summary>
public enum TutorialCardFx
{
	Value, Target, Standard, Stamina, Perk
}
