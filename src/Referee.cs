/// <summary>
/// None is zero and the default; the two named values follow.
/// </summary>
public enum Referee { None, Paul, Brian }
