/*
 * Session overview kinds; Health is 0 and the rest count upward from it.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum SessionOverviewType
    {
        Health = 0,
        Stamina,
        Turns,
        Info,
        Time,
        Reward
    }
}
