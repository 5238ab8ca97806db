/// <summary>
/// Two named values, Level (0) and Exp (1); default(CharacterFx) is Level.
/// </summary>
public enum CharacterFx
{
	Level, Exp
}
