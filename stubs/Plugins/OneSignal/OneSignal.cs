// Stand-in for the OneSignal push SDK (OneSignal). There is no push service here: tags and the
// subscription go nowhere and no notification arrives.
public static class OneSignal
{
    public static void SendTag(string key, string value)
    {
    }

    public static void SetSubscription(bool enable)
    {
    }
}
