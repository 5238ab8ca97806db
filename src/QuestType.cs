/// <summary>
/// Six quest kinds with implicit values 0 to 5; Brand is the default.
/// </summary>
public enum QuestType
{
	Brand,
	Fight,
	Secondary,
	Discipline,
	Training,
	Shop
}
