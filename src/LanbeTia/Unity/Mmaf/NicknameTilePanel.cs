namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// All behaviour comes from the generic tile panel.
    /// </summary>
    public class NicknameTilePanel : TilePanel<NicknameTile>
    {
        // Nothing to see here
    }
}
