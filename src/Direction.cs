/// <summary>
/// None is zero, so a default Direction means no direction; four directions follow.
/// </summary>
public enum Direction 
{
	None, Up, Down, Left, Right
}
