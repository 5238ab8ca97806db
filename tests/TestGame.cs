// The tests' start: the game's first scene as host/ builds it, against the server stand-in run in
// this process, with the save kept in a folder of the test run's own.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LanbeTia.Unity.Mmaf;
using Mmaf.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mmaf.Tests
{
    public static class TestGame
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "mmaf-tests-" + Environment.ProcessId);

        static TestGame()
        {
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("MMAF_DATA", DataFolder);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            new Thread(() => GameServer.Program.Main(new[] { "--port", port.ToString() })) { IsBackground = true }.Start();
            for (int i = 0; i < 100 && !Listening(port); i++)
            {
                Thread.Sleep(100);
            }
            Environment.SetEnvironmentVariable("MMAF_HOST", "127.0.0.1:" + port);
            FirstScene.Speed = 4;
        }

        private static bool Listening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the game afresh (the save kept in PlayerPrefs stays unless fresh is set, and
        /// "User" is seeded with save if given) and runs it until the title screen is open.
        /// </summary>
        public static TitleHud Start(bool fresh = true, string save = null)
        {
            if (fresh)
            {
                File.Delete(Path.Combine(DataFolder, "PlayerPrefs.json"));
            }
            EngineLoop.Reset();
            if (save != null)
            {
                PlayerPrefs.SetString("User", save);
                PlayerPrefs.Save();
            }
            FirstScene.Build();
            Assert.True(RunUntil(() => FirstScene.Screen is TitleHud, 60), "TitleHud did not open");
            return (TitleHud)FirstScene.Screen;
        }

        /// <summary>Runs frames until done answers true; answers whether it did in time.</summary>
        public static bool RunUntil(Func<bool> done, double seconds = 30)
        {
            return FirstScene.Run(done, seconds);
        }

        /// <summary>Runs frames for a while of the game's time.</summary>
        public static void Wait(double seconds)
        {
            FirstScene.Run(() => false, seconds / FirstScene.Speed);
        }

        /// <summary>Runs frames until the screen of type T is open, and answers it.</summary>
        public static T Screen<T>(double seconds = 30) where T : HudController
        {
            Assert.True(RunUntil(() => FirstScene.Screen is T, seconds), typeof(T).Name + " did not open; open: " + FirstScene.Screen);
            return (T)FirstScene.Screen;
        }

        /// <summary>The exceptions the game threw since the start, as the engine logged them.</summary>
        public static string Exceptions => string.Join("\n", EngineLoop.Exceptions);
    }
}
