/*
 * A tile panel typed to training discipline tiles that adds no members of its own.
 */
namespace LanbeTia.Unity.Mmaf
{
    public class TrainingDisciplinePanel : TilePanel<TrainingDisciplineTile>
    {
    }
}
