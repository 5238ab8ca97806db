/// <summary>
/// Eleven belt values rising in declaration order from None at zero to DanTwo at ten.
/// </summary>
public enum DisciplineBelt
{
	None, White, Red, Orange, Yellow, Green, Blue, Purple, Brown, Black, DanTwo
}
