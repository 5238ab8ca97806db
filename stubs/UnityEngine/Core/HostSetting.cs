// Stand-in support, not part of the engine: the setting that points the game's server host names
// at this machine, so that no run reaches out. MMAF_HOST=127.0.0.1:PORT sends every request for
// one of the names below to http://127.0.0.1:PORT, keeping the path and naming the original host
// in the Host header. Unset, requests go where the code names them.
using System;

namespace StandIns
{
    public static class HostSetting
    {
        public static readonly string[] Names =
        {
            "kimura-app.example", "game-server.example", "auth.pin-service.example", "auth.example",
            "obb.example", "www.google.com",
        };

        public static string Target => Environment.GetEnvironmentVariable("MMAF_HOST");

        /// <summary>The address to connect to for this url; originalHost is the host that the code named.</summary>
        public static Uri Resolve(string url, out string originalHost)
        {
            var uri = new Uri(url);
            originalHost = uri.Host;
            if (string.IsNullOrEmpty(Target) || Array.IndexOf(Names, uri.Host) < 0)
            {
                return uri;
            }
            return new Uri("http://" + Target + uri.PathAndQuery);
        }
    }
}
