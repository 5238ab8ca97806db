namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Told when a training node tile has loaded.
    /// </summary>
    public delegate void LoadedNodeTileHandler(TrainingNodeTile tile);
}
