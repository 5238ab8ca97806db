/*
 * A singleton that owns a persistent GUI canvas and two scene loaders: environments load as single
 * scenes and HUD screens load additively. A load, once started, activates only after its loader
 * sees both AllowChange and CameraDone. The completion handlers then destroy the old Environment
 * or Hud and initialise the new one. LoadingScreen fires after each started load. Initialise(hud)
 * must run before any Load call, because it creates the loaders. The controller also tracks time
 * spent on each screen for analytics and the previous HUD name for top bar rules.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class SceneController : MonoSingleton<SceneController> {
        public event Action LoadingScreen = () => { };

        /// <summary>
        /// Rules from TopBarAnimation.GetMap that ShouldAnimateTopBar checks.
        /// </summary>
        private List<TopBarAnimation> m_TopBarAnimation;
        private SceneLoader<EnvironmentController> m_EnvironmentLoader;
        private SceneLoader<HudController> m_ScreenLoader;
        private CameraPathController m_Camera;

        private RectTransform m_CanvasRect;
        private CanvasScaler m_CanvasScaler;
        private Canvas m_Canvas;
        private Transform m_Gui;

        /// <summary>
        /// Realtime at which the current screen finished loading; it stays 0 until the first screen
        /// completes, so the first measured duration counts from startup.
        /// </summary>
        private float m_SceneTime;

        public EnvironmentController Environment { get; private set; }
        public HudController Hud { get; private set; }

        /// <summary>
        /// Type name of the HUD that was showing when the latest LoadScreen started.
        /// </summary>
        public string PreviousHud { get; private set; }

        /// <summary>
        /// When true, the next environment load closes any open dialog. It is reset to true after
        /// every environment load, so setting it to false skips only one close.
        /// </summary>
        public bool CloseDialogOnLoad { get; set; }

        void Awake() {
            // Set threading priority of assetbundle loading to slowest to prevent framerate stutters when loading heavy assetbundles async.
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            CloseDialogOnLoad = true;

            m_Gui = UnityFactory.CreateChild<PersistentObject>(null, "Gui").transform;
            var canvasObj = UnityFactory.CreateChild<PersistentObject>(m_Gui, "Canvas").gameObject;

            CanvasSingletonMono.CreateCanvas(canvasObj, out m_Canvas, out m_CanvasScaler, out m_CanvasRect);
            // Everything under the GUI root goes on the HUD layer, and the canvas renders through
            // the HUD camera.
            m_Gui.SetLayerRecursively(HudController.UiLayer);

            m_Canvas.worldCamera = CameraMan.Instance.HudCam;
            Game.Instance.ScaleCanvas(m_Canvas);

            m_TopBarAnimation = TopBarAnimation.GetMap();
            m_Camera = new CameraPathController();
        }

        public void Initialise() { }

        // Called from Main menu scene.
        public void Initialise(HudController hud) {
            // Create scene loaders.
            m_EnvironmentLoader = new SceneLoader<EnvironmentController>(null, this, LoadSceneMode.Single);
            // The environment loader starts with no current controller, and the screen loader
            // starts with the given hud.
            m_EnvironmentLoader.LoadedScene += OnEnvironmentComplete;

            m_ScreenLoader = new SceneLoader<HudController>(hud, this, LoadSceneMode.Additive);
            m_ScreenLoader.SwitchingScene += OnSwitchingScreen;
            m_ScreenLoader.LoadedScene += OnScreenComplete;

            hud.Initialise(m_Canvas);
            Hud = hud;
        }

        public void DisableScaler() {
            CanvasSingletonMono.DisableScaler(m_CanvasRect, m_CanvasScaler);
        }

        public void ToggleHud(bool state) {
            Environment.SetActive(state);
            Hud.SetActive(state);
        }

        public bool ShouldAnimateTopBar(HudController current) {
            return ShouldAnimateTopBar(current, PreviousHud);
        }

        /// <summary>
        /// Compares the current HUD's type name and another name against every rule; true if any
        /// rule matches. Example: current GymHud with other TitleHud matches GymHud's inclusive
        /// entrance rule.
        /// </summary>
        public bool ShouldAnimateTopBar(HudController current, string other) {
            var hud = current.GetType().Name;
            return m_TopBarAnimation.Exists(t => t.Matches(hud, other));
        }

        public SplinePath GetPathTo(string location) {
            return m_Camera.GetPathTo(location);
        }

        /// <summary>
        /// Keys are HUD type names.
        /// </summary>
        public void SetLastPath<T>() where T : HudController {
            SetLastPath(typeof(T).Name);
        }

        public void SetLastPath(string lastPath) {
            m_Camera.SetLastPathUsed(lastPath);
        }

        public void ResetLastPath() {
            m_Camera.ResetLastPathUsed();
        }

        public void PreWarmCamera<T>() where T : HudController {
            PreWarmCamera(typeof(T).Name);
        }

        public void PreWarmCamera(string camera) {
            m_Camera.PreWarmCamera(camera);
        }

        public T GetEnvironment<T>() where T : EnvironmentController {
            return Environment as T;
        }

        public void LoadEnvironment(string environment, Action callback) {
            // Load returns false while a load is already running; in that case the callback is not
            // kept and nothing fires.
            if (m_EnvironmentLoader.Load(environment, callback)) {
                // Don't transition camera for environment changing. The run on path logic thats
                // controlled by EnvironmentController will handle this.
                m_EnvironmentLoader.CameraDone();

                // Fire loading screen event here because we want it to occur after the environment loader.
                LoadingScreen();
            }
        }

        public void LoadScreen(string screen, string camera) {
            // Reports analytics for the outgoing screen and starts the camera move with CameraDone
            // as its completion, so the screen cannot activate before the camera arrives.
            // PreviousHud is taken here, while Hud is still the old screen.
            if (m_ScreenLoader.Load(screen)) {
                OnLoadingScreen(screen);
                m_Camera.TransitionCamera(camera, m_ScreenLoader.CameraDone);

                PreviousHud = Hud.GetType().Name;

                // Fire loading screen event here because we want it to occur after the environment loader.
                LoadingScreen();
            }
        }

        public void LoadAndSnap(string screen) {
            // Waits for MusicMan's change to the screen before loading. The camera snaps into
            // place, so CameraDone and AllowChange are both given at once, and only load progress
            // gates activation.
            MusicMan.Instance.ToScreen(screen, () => {
                if (m_ScreenLoader.Load(screen)) {
                    OnLoadingScreen(screen);
                    m_Camera.SnapCamera(screen);
                    m_ScreenLoader.CameraDone();
                    LoadingScreen();
                    // Allow the screen to change now instead of waiting for the environment stuff.
                    AllowScreenChange();
                }
            });
        }

        public void AllowEnvironmentChange() {
            // Stops tweens on the scene camera before the environment may switch.
            CameraMan.Instance.SceneCam.StopAllTweens();
            m_EnvironmentLoader.AllowChange();
        }

        public void AllowScreenChange() {
            m_ScreenLoader.AllowChange();
        }

        private void OnLoadingScreen(string to) {
            // Whole seconds spent on the outgoing screen, truncated: 12.8 s is reported as 12.
            var time = Time.realtimeSinceStartup - m_SceneTime;
            var screen = Hud.GetType().Name;

            Singleton<MMAFAnalytics>.Instance.SceneDuration(screen, (int)time);
            Singleton<MMAFAnalytics>.Instance.SceneSwitched(screen, to);
        }

        private void OnSwitchingScreen(string from, string to) {
            // Uses Unity's object truthiness, so an absent or destroyed environment is skipped.
            if (Environment) {
                Environment.OnScreenSwitched(from, to);
            }
        }

        /// <summary>
        /// The old environment is destroyed before the new one takes the camera controller. The
        /// dialog close and the caller's callback wait for the new environment's Initialise to
        /// finish.
        /// </summary>
        private void OnEnvironmentComplete(EnvironmentController newEnvironment, Action callback) {
            if (Environment) {
                Environment.Destroy();
            }

            Environment = newEnvironment;
            Environment.ResetCameraController(m_Camera);
            Environment.Initialise(() => {
                if (CloseDialogOnLoad) {
                    CanvasSingleton<Dialogger>.Instance.CloseDialog();
                }

                CloseDialogOnLoad = true;
                callback.AttemptInvoke();
            });
        }

        /// <summary>
        /// Restarts the screen timer, then replaces the old HUD with the new one on the shared
        /// canvas and begins it before the caller's callback runs.
        /// </summary>
        private void OnScreenComplete(HudController newHud, Action callback) {
            m_SceneTime = Time.realtimeSinceStartup;

            Hud.Destroy();
            Hud = newHud;

            Hud.Initialise(m_Canvas);
            Hud.BeginHud();

            callback.AttemptInvoke();
        }

        public static int GetCurrentSceneIndex() {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
        }

        public static string GetCurrentSceneName() {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }
    }
}
