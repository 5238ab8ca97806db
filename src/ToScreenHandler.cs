/// <summary>
/// Delegate that takes a single System.Type argument and returns nothing.
/// </summary>
public delegate void ToScreenHandler(System.Type hudType);
