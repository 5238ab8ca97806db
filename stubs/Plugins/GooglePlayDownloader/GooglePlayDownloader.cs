// Stand-in for the Google Play expansion-file downloader plug-in (GooglePlayDownloader); the game
// asks it only for the app's Google Play public key, which it hands to billing. No key is set up
// on this machine: it answers the placeholder, as the other plug-in keys in the game stand.
public static class GooglePlayDownloader
{
    private const string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    public static string GetKey()
    {
        return PublicKey;
    }
}
