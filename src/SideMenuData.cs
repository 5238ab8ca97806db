/*
 * Wraps one side-menu button value as game data. Its id is the button's name in lower case, and
 * its name is the localised text.
 */
using LanbeTia.Unity.Mmaf;

public class SideMenuData : GameData
{
    public SideMenuData(SideMenuBtn btn)
    {
        Btn = btn;
    }

    public override string Id
    {
        get { return Btn.ToString().ToLower(); }
    }

    public override string Name
    {
        get { return Btn.ToLocalisedString(); }
    }

    public SideMenuBtn Btn { get; private set; }
}
