/*
 * Callback signature that takes one SponsorRewardTile and returns nothing.
 */
namespace LanbeTia.Unity.Mmaf
{
    public delegate void LoadedSponsorTileHandler(SponsorRewardTile tile);
}
