// The start: does what the engine does when the game is launched. It makes the first scene's
// objects from the game's own classes (the singletons that StartHud reaches, the SDK objects that
// StartHud moves under the singleton parent, and StartHud with its localisation and data read from
// Resources), then runs frames in real time, printing the name of each screen as it opens, until
// TitleHud is open (or for the seconds given with --seconds N). Exits 1 if TitleHud did not open or
// an exception was logged.
//
//   dotnet run --project host [-- --seconds N]      (host/start.sh also runs the server stand-in)
//
// MMAF_HOST points the server names at the server stand-in; unset, it is 127.0.0.1 on
// MMAF_SERVER_PORT (default 5080).
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace Mmaf.Host
{
    public static class Program
    {
        private const float FrameTime = 1f / 30f;
        private const double TitleTimeout = 120;
        private const double SettleTime = 1;
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic;

        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--seconds");
            double seconds = at >= 0 && at + 1 < args.Length ? double.Parse(args[at + 1]) : 0;

            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MMAF_HOST")))
            {
                string port = Environment.GetEnvironmentVariable("MMAF_SERVER_PORT");
                Environment.SetEnvironmentVariable("MMAF_HOST", "127.0.0.1:" + (string.IsNullOrEmpty(port) ? "5080" : port));
            }

            EngineLoop.Reset(nameof(StartHud));
            StartHud start = BuildFirstScene();

            var clock = Stopwatch.StartNew();
            string shown = null;
            double titleAt = -1;
            for (long frame = 1; !EngineLoop.QuitRequested; frame++)
            {
                EngineLoop.Step(FrameTime);

                HudController hud = SceneController.IsAlive && SceneController.Instance.Hud != null ? SceneController.Instance.Hud : start;
                string open = hud != null ? hud.GetType().Name : null;
                if (open != null && open != shown)
                {
                    Console.WriteLine("Screen: " + open);
                    shown = open;
                    if (open == nameof(TitleHud))
                    {
                        titleAt = clock.Elapsed.TotalSeconds;
                    }
                }

                double now = clock.Elapsed.TotalSeconds;
                if (seconds > 0 ? now >= seconds : (titleAt >= 0 && now >= titleAt + SettleTime) || now >= TitleTimeout)
                {
                    break;
                }

                double wait = frame * FrameTime - now;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }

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

        /// <summary>
        /// The first scene: the singletons, the SDK objects, and StartHud on the scene's canvas with
        /// its two serialized fields filled as the scene would fill them.
        /// </summary>
        private static StartHud BuildFirstScene()
        {
            Game game = Game.Instance;
            CameraMan cameraMan = CameraMan.Instance;
            SceneController sceneController = SceneController.Instance;

            new GameObject("GameAnalytics").AddComponent<GameAnalyticsSDK.GameAnalytics>();
            new GameObject("Adjust").AddComponent<com.adjust.sdk.Adjust>();
            new GameObject("UnbiasedTime").AddComponent<UnbiasedTime>();
            new GameObject("Bugsnag").AddComponent<Bugsnag>();

            var canvas = new GameObject("Canvas");
            StartHud start = Placeholder.Create(nameof(StartHud)).GetComponent<StartHud>();
            start.transform.SetParent(canvas.transform, false);

            var data = new DataHolder();
            foreach (FieldInfo field in typeof(DataHolder).GetFields(Fields))
            {
                field.SetValue(data, Resources.Load("Data/" + field.FieldType.Name, field.FieldType));
            }
            typeof(StartHud).GetField("m_Localisation", Fields).SetValue(start, Resources.Load<LocalisationData>("Data/LocalisationData"));
            typeof(StartHud).GetField("m_Data", Fields).SetValue(start, data);

            return start;
        }
    }
}
