/// <summary>
/// None is zero, followed by four labels numbered 1 to 4.
/// </summary>
public enum ProductLabel
{
	None, Exclusive, Limited, Hot, New
}
