/*
 * Side-menu buttons, numbered implicitly from Switch as 0 up to Credits as 8.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum SideMenuBtn
    {
        Switch = 0,
        Achievements,
        Sponsors,
        History,
        Login,
        Logout,
        Settings,
        Help,
        Credits
    }
}
