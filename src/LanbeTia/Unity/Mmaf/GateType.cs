namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The different gates that you can be locked by.
    /// </summary>
    public enum GateType
    {
        // Lose disciplines
        Discipline,

        // win stars
        Stars
    }
}
