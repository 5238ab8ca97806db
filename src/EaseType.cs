/// <summary>
/// The easing curves a tween can follow; Linear is 0 and the default.
/// </summary>
public enum EaseType
{
    Linear,
    QuadIn,
    QuadOut,
    QuadInOut,
    CubicOut,
    SineInOut,
    CircOut
}
