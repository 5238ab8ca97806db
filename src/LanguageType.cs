/// <summary>
/// Four languages; English is zero and so the default value.
/// </summary>
public enum LanguageType
{
	English, French, German, Spanish
}
