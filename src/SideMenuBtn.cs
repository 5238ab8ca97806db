/// <summary>
/// Eight side-menu buttons numbered 0 to 7, Gym being the default.
/// </summary>
public enum SideMenuBtn
{
	Gym, Settings, Help, Login, Logout, Switch, Achievements, Credits
}
