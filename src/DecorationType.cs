/// <summary>
/// Three kinds, Blimp being zero and therefore what an unset value reads as.
/// </summary>
public enum DecorationType
{
	Blimp, Thump, Cloud
}
