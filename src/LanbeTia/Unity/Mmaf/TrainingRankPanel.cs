/*
 * Tile panel for training rank tiles, with no behaviour of its own.
 */
namespace LanbeTia.Unity.Mmaf
{
    public class TrainingRankPanel : TilePanel<TrainingRankTile> 
    {
    }

}
