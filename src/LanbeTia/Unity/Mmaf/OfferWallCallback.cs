namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Told what the offer wall gave once it closes; null when it gave nothing.
    /// </summary>
    public delegate void OfferWallCallback(Reward reward);
}
