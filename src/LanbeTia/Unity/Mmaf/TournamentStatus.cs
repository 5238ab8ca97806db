/*
 * Tournament states, each given an explicit value from Stopped as 0 to Error as 6.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum TournamentStatus
    {
        Stopped = 0,
        Pending = 1,
        Running = 2,
        Expired = 3,
        Finished = 4,
        Complete = 5,
        Error = 6
    }
}
