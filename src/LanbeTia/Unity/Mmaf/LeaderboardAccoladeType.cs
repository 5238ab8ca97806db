/*
 * Accolade kinds with implicit values: Streak 0, Favour 1, Health 2.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum LeaderboardAccoladeType
    {
        Streak,
        Favour,
        Health,
    }
}
