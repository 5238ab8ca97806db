// The start: does what the engine does when the game is launched (see FirstScene), then runs
// frames in real time, printing the name of each screen as it opens, until TitleHud is open (or
// for the seconds given with --seconds N). Exits 1 if TitleHud did not open or an exception was
// logged.
//
//   dotnet run --project host [-- --seconds N]      (host/start.sh also runs the server stand-in)
//
// MMAF_HOST points the server names at the server stand-in; unset, it is 127.0.0.1 on
// MMAF_SERVER_PORT (default 5080).
using System;
using System.Diagnostics;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace Mmaf.Host
{
    public static class Program
    {
        private const double TitleTimeout = 120;
        private const double SettleTime = 1;

        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--seconds");
            double seconds = at >= 0 && at + 1 < args.Length ? double.Parse(args[at + 1]) : 0;

            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MMAF_HOST")))
            {
                string port = Environment.GetEnvironmentVariable("MMAF_SERVER_PORT");
                Environment.SetEnvironmentVariable("MMAF_HOST", "127.0.0.1:" + (string.IsNullOrEmpty(port) ? "5080" : port));
            }

            FirstScene.Build();

            var clock = Stopwatch.StartNew();
            string shown = null;
            double titleAt = -1;
            FirstScene.Run(() =>
            {
                string open = FirstScene.Screen != null ? FirstScene.Screen.GetType().Name : null;
                if (open != null && open != shown)
                {
                    Console.WriteLine("Screen: " + open);
                    shown = open;
                    if (open == nameof(TitleHud) && titleAt < 0)
                    {
                        titleAt = clock.Elapsed.TotalSeconds;
                    }
                }
                return seconds <= 0 && titleAt >= 0 && clock.Elapsed.TotalSeconds >= titleAt + SettleTime;
            }, seconds > 0 ? seconds : TitleTimeout);

            if (seconds <= 0 && titleAt < 0)
            {
                Console.Error.WriteLine("TitleHud did not open.");
                return 1;
            }
            if (EngineLoop.Exceptions.Count > 0)
            {
                Console.Error.WriteLine(EngineLoop.Exceptions.Count + " exception(s) were logged.");
                return 1;
            }
            return 0;
        }
    }
}
