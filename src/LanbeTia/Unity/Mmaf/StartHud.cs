/*
 * Boots the game from the first scene. BeginHud moves several SDK and service objects under the
 * shared singleton parent, initialises device, camera and scene control, then loads the asset
 * database and starts BeginLoading. That coroutine initialises localisation, data, game state and
 * managers in a fixed order with short pauses. A Task with a count of 3 collects both ad-manager
 * callbacks and the coroutine's end. Billing setup and two sound preloads follow, and LeaveScreen
 * loads the breakout environment and opens TitleHud.
 */
using System.Collections;
using LanbeTia.Unity.Mmaf.Debugging;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class StartHud : HudController
    {
        public const LanguageType Language = LanguageType.English;

        [SerializeField]
        private LocalisationData m_Localisation;

        [SerializeField]
        private DataHolder m_Data;

        private Text m_TxtLegal;

        protected override bool AllowToast
        {
            get { return false; }
        }

        protected override bool LeaveBreadcrumb
        {
            get { return false; }
        }

        protected override bool HandleServerMessages
        {
            get { return false; }
        }

        protected override void Awake()
        {
            base.Awake();

            m_TxtLegal = m_Transform.FindComponent<Text>("TxtLegal");
        }

        private void Start()
        {
            BeginHud();
        }

        public override void BeginHud()
        {
            Debug.Log("Unbiased time: " + Game.Time.ToUniversalTime() + "\n");

            SetParentOfMono<GameAnalyticsSDK.GameAnalytics>();
            SetParentOfMono<com.adjust.sdk.Adjust>();
            SetParentOfMono<UnbiasedTime>();
            SetParentOfMono<Bugsnag>();

            Transition(TransitionType.Enter, TransitionDirection.Forward, null);

            Device.Initialise();

            Game.Instance.ComputeDeviceScale();
            CameraMan.Instance.Initialise();
            SceneController.Instance.Initialise();

            Assets.InitialiseDatabase(Language, () =>
            {
                StartCoroutine(BeginLoading());
            });
        }

        private IEnumerator BeginLoading()
        {
            // Count of 3: VideoAdManager and OfferWallManager each increment from their callbacks,
            // and the coroutine increments once at its end.
            Task task = new Task(3, OnInitialSetupComplete);

            SceneController.Instance.Initialise(this);

            Localiser.Instance.Initialise(Language, m_Localisation);

            yield return GetLoadDelay();

            // Localiser was initialised above, so the legal text can be localised here.
            m_TxtLegal.LocaliseText("legal-text");

            yield return StartCoroutine(Data.Instance.Initialise(m_Data));

            // Game state is built only after the data load has finished, then a new play session
            // is recorded.
            GameState.Instance.Initialise();
            GameState.User.OnNewPlaySession();

            yield return GetLoadDelay();

            VideoAdManager.Instance.Initialise(task.Increment);
            OfferWallManager.Instance.Initialise(task.Increment);
            ButtonManager.Instance.Initialise();
            // Button input stays off while loading continues.
            ButtonManager.Instance.ToggleInput(false);

            yield return GetLoadDelay();

            MinigameManager.Instance.Initialise();
            Dialogger.Instance.Initialise();
            Toaster.Instance.Initialise();
            Server.Instance.Initialise();

            yield return GetLoadDelay();

            DebugMenu.Instance.Hide();

            task.Increment();
        }

        private void OnInitialSetupComplete()
        {
            // LeaveScreen runs after two increments: plugin setup and common asset preloading.
            Task initTask = new Task(2, LeaveScreen);
            InitialisePlugins(initTask.Increment);
            LoadCommonAssets(initTask.Increment);
        }

        private void InitialisePlugins(System.Action callback)
        {
            Task pluginTask = new Task(1, callback);
            BillingManager.Instance.Initialise(pluginTask.Increment);
        }

        private void LoadCommonAssets(System.Action callback)
        {
            // One increment per preloaded clip, Primary and Secondary.
            Task assetsTask = new Task(2, callback);
            SFXManager.Instance.PreloadClip(ButtonSfx.Primary, assetsTask.Increment);
            SFXManager.Instance.PreloadClip(ButtonSfx.Secondary, assetsTask.Increment);
        }

        protected override void LeaveScreen()
        {
            NotificationManager.Instance.CheckForNotificationData();

            const string breakoutSceneName = "BreakoutEnvironment";
            // Any leftover dialog is destroyed and TitleHud opens only after the environment has
            // loaded.
            ToEnvironment(breakoutSceneName, TransitionDirection.None, () =>
            {
                Dialogger.Instance.DestroyDialog();
                ToScreen<TitleHud>();
            }, false);
        }

        public static YieldInstruction GetLoadDelay()
        {
            // Pauses 0.1 s between loading steps, so setup spreads over several frames.
            return new WaitForSeconds(0.1F);
        }

        private static void SetParentOfMono<T>() where T : MonoBehaviour
        {
            // Moves the first object of type T found in the scene under the shared singleton
            // parent.
            FindObjectOfType<T>().transform.SetParent(SingletonParent.GetParent());
        }
    }
}
