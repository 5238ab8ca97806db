namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Base class for saved state that belongs to one fighter, such as its level, skills or decks.
    /// </summary>
    public abstract class FighterSaveState : HybridSaveState
    {
    }
}
