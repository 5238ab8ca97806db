// The start's scene work, shared by the start (Program) and the tests: makes the game's first scene,
// "Start", as the engine does when the game is launched or the scene is loaded (the singletons that
// StartHud reaches, the SDK objects that StartHud moves under the singleton parent, and StartHud
// with its localisation and data read from Resources), tells the engine stand-in what the game's
// scenes carry, and runs frames in real time.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using UnityEngine.UI;

namespace Mmaf.Host
{
    public static class FirstScene
    {
        /// <summary>The length of one frame, in seconds.</summary>
        public const float FrameTime = 1f / 30f;

        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic;

        private static StartHud s_Start;

        /// <summary>The open screen: SceneController's HUD once StartHud has handed over to it, else StartHud.</summary>
        public static HudController Screen
        {
            get { return SceneController.IsAlive && SceneController.Instance.Hud != null ? SceneController.Instance.Hud : s_Start; }
        }

        /// <summary>The game's first scene, which holds StartHud (AuthenticateHud loads it after the right PIN).</summary>
        public const string StartScene = "Start";

        /// <summary>
        /// Starts the engine afresh with the first scene: Start, or the one named (AuthenticateHud,
        /// in a build kept behind a PIN, where Start comes after it), a blank placeholder. Sets what
        /// the game's scenes carry, and that loading Start makes its objects again (MakeStart).
        /// Answers StartHud, if Start was made.
        /// </summary>
        public static StartHud Build(string firstScene = StartScene)
        {
            EngineLoop.Reset(firstScene);
            Placeholder.SceneContent = SceneContent;
            // A tile panel's pool: clones of its tile. A screen's effect: an animated one.
            Placeholder.Concrete = t => t == typeof(Pool) ? typeof(ClonePool) : t == typeof(UiEffect) ? typeof(AnimationEffect) : null;
            SceneManager.Contents = scene => scene == StartScene && MakeStart() != null;

            s_Start = null;
            if (!SceneManager.Contents(firstScene))
            {
                Placeholder.Create(firstScene);
            }
            return s_Start;
        }

        /// <summary>
        /// The objects of the scene Start: the singletons, the SDK objects, and StartHud (with the
        /// legal text it looks up) on the scene's canvas, its two serialized fields filled as the
        /// scene would fill them.
        /// </summary>
        private static StartHud MakeStart()
        {
            _ = Game.Instance;
            _ = CameraMan.Instance;
            _ = SceneController.Instance;

            // The platform's services: the device implementations that the managers name.
            VideoAdManager.CreateInstance();
            OfferWallManager.CreateInstance();
            BillingManager.CreateInstance();
            Facebook.SetInstance<Facebook>();

            new GameObject("GameAnalytics").AddComponent<GameAnalyticsSDK.GameAnalytics>();
            new GameObject("Adjust").AddComponent<com.adjust.sdk.Adjust>();
            new GameObject("UnbiasedTime").AddComponent<UnbiasedTime>();
            new GameObject("Bugsnag").AddComponent<Bugsnag>();

            var canvas = new GameObject("Canvas", typeof(RectTransform));
            var legal = new GameObject("TxtLegal");
            legal.AddComponent<Text>();
            var hud = new GameObject(nameof(StartHud), typeof(RectTransform));
            legal.transform.SetParent(hud.transform, false);
            hud.transform.SetParent(canvas.transform, false);
            s_Start = hud.AddComponent<StartHud>();

            var data = new DataHolder();
            foreach (FieldInfo field in typeof(DataHolder).GetFields(Fields))
            {
                field.SetValue(data, Resources.Load("Data/" + field.FieldType.Name, field.FieldType));
            }
            typeof(StartHud).GetField("m_Localisation", Fields).SetValue(s_Start, Resources.Load<LocalisationData>("Data/LocalisationData"));
            typeof(StartHud).GetField("m_Data", Fields).SetValue(s_Start, data);

            return s_Start;
        }

        /// <summary>
        /// What the game's scene of that name carries. An environment scene carries the
        /// EnvironmentController subclass whose scene it is by the game's rule
        /// (EnvironmentController.GetSceneName), else the game's class of the scene's name; an arena
        /// scene (Environments.Arena.SceneName, one per ArenaType) carries the ArenaController; any
        /// other "...Environment" scene, the plain EnvironmentController. A screen (HudController)
        /// is a UI screen, under its scene's canvas.
        /// </summary>
        public static (Type Component, bool Ui) SceneContent(string scene)
        {
            Type type = typeof(EnvironmentController).Assembly.GetTypes().FirstOrDefault(t =>
                typeof(EnvironmentController).IsAssignableFrom(t) && !t.IsAbstract && EnvironmentController.GetSceneName(t.Name) == scene)
                ?? Placeholder.FindGameType(scene);
            if (type == null && Enum.GetValues(typeof(ArenaType)).Cast<ArenaType>().Any(a => Environments.Arena.SceneName(a) == scene))
            {
                type = typeof(ArenaController);
            }
            if (type == null && scene.EndsWith("Environment", StringComparison.Ordinal))
            {
                type = typeof(EnvironmentController);
            }
            return (type, type != null && typeof(HudController).IsAssignableFrom(type));
        }

        /// <summary>How many times faster than real time the frames are run (the tests run them faster).</summary>
        public static double Speed = 1;

        /// <summary>
        /// Runs frames of FrameTime, Speed times faster than real time, until stop() answers true (asked before each
        /// frame), the seconds have passed, or the game quits. Answers whether stop() did.
        /// </summary>
        public static bool Run(Func<bool> stop, double seconds)
        {
            var clock = Stopwatch.StartNew();
            for (long frame = 1; !EngineLoop.QuitRequested && clock.Elapsed.TotalSeconds < seconds; frame++)
            {
                if (stop())
                {
                    return true;
                }
                EngineLoop.Step(FrameTime);

                double wait = frame * FrameTime / Speed - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            return false;
        }
    }
}
