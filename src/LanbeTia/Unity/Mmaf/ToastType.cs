/*
 * Toast kinds, numbered from Reward as 0 through GameStateSave as 5.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum ToastType
    {
        Reward = 0,
        Friend,
        Screenshot,
        Discipline,
        Equipment,
        GameStateSave
    }
}
