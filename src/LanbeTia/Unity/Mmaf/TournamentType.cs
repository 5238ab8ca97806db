/*
 * Tournament kinds: Repeat is 0, the default value, and Oneshot is 1.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum TournamentType
    {
        Repeat = 0,
        Oneshot = 1
    }
}
