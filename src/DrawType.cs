/// <summary>
/// Three draw modes with implicit values 0 to 2; Basic is the default.
/// </summary>
public enum DrawType
{
	Basic, Ordered, DisciplineRules
}
