/// <summary>
/// Values are set explicitly from 0 to 10, so moving lines keeps each member's number; None is the
/// default.
/// </summary>
public enum Discipline
{
    None = 0,
    Basic = 1,
    Boxing = 2, Kickboxing = 3, Karate = 4, MuayThai = 5,
    Wrestling = 6, Judo = 7, JuJitsu = 8,
    MMA = 9,
    Misc = 10
}
