/// <summary>
/// None is zero and the default; the other two follow as 1 and 2.
/// </summary>
public enum Commentator { None, TJ, Javi }
