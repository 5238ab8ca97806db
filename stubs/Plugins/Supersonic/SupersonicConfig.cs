// Stand-in for Supersonic's settings (SupersonicConfig). Rewards are only ever told to the client
// here (there is no ad server), so the client-side callbacks setting changes nothing.
public class SupersonicConfig
{
    private static readonly SupersonicConfig s_Instance = new SupersonicConfig();

    public static SupersonicConfig Instance
    {
        get { return s_Instance; }
    }

    public void setClientSideCallbacks(bool status)
    {
    }
}
