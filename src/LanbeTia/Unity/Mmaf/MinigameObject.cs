namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The props a minigame session shows in the opponent's place, named as the objects under
    /// the session's minigame root. Allstrike is also held by a dressed fighter.
    /// </summary>
    public enum MinigameObject
    {
        Allstrike
    }
}
