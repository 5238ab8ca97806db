/*
 * Shows Android expansion-file progress before the game starts. BeginHud sets up English
 * localisation and an empty, hidden progress bar. It then either starts ObbLoader after 0.1 s or,
 * off Android, loads the StartHud scene at once. Each loader status becomes a localised message,
 * the bar is visible only while downloading, and Complete leads to StartHud after 0.2 s.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace LanbeTia.Unity.Mmaf
{
    public class LoadingHud : HudController
    {
        [SerializeField]
        private LocalisationData m_Localisation;

        private ObbLoader m_ObbLoader;
        
        private ProgressBar m_LoadingBar;
        private Text m_TxtMessage;

        private string m_ExpansionPath;

        protected override bool LeaveBreadcrumb
        {
            get { return false; }
        }

        protected override bool HandleServerMessages
        {
            get { return false; }
        }

        /// <summary>
        /// Sets up m_Transform and finds its children itself instead of calling base.Awake.
        /// </summary>
        protected override void Awake()
        {
            m_Transform = transform.ToRect();

            m_LoadingBar = m_Transform.FindComponent<ProgressBar>("LoadingBar");
            m_TxtMessage = m_Transform.FindComponent<Text>("TxtMessage");

            m_ObbLoader = GetComponent<ObbLoader>();
            m_ObbLoader.ProgressHandler += OnObbProgress;
        }

        private void Start()
        {
            BeginHud();
        }

        public override void BeginHud()
        {
            Localiser.Instance.Initialise(LanguageType.English, m_Localisation);

            m_TxtMessage.text = string.Empty;

            m_LoadingBar.SetActive(false);
            m_LoadingBar.IncreaseTo(0F, 0F, 0F, null);

            if (m_ObbLoader.RunningAndroid())
            {
                this.WaitFor(0.1F, m_ObbLoader.BeginLoading);
            }
            else
            {
                LeaveScreen();
            }
        }

        protected override void LeaveScreen()
        {
            // The scene is looked up by the StartHud class name, so the scene must carry that
            // exact name.
            UnityEngine.SceneManagement.SceneManager.LoadScene(typeof(StartHud).Name);
        }

        private void OnObbProgress(ObbStatus status, float progress, WWW www)
        {
            object[] localisationArgs = new object[] { };

            if (status == ObbStatus.DownloadingObb)
            {
                // Progress is a 0–1 fraction scaled by the fixed total: 0.5 gives 112.70…, shown
                // as "113" by N0, next to a total shown as "225".
                string downloaded = (progress * 225.40561F).ToString("N0");
                string expected = 225.40561F.ToString("N0");
                localisationArgs = new object[] { downloaded, expected };
            }

            // The key comes from the status name, e.g. DownloadingObb gives
            // "loading-obb-downloadingobb".
            string localisationKey = "loading-obb-" + status.ToString().ToLower();
            bool showProgressBar = status == ObbStatus.DownloadingObb;

            m_TxtMessage.LocaliseText(localisationKey, localisationArgs);
            m_LoadingBar.SetActive(showProgressBar);

            m_LoadingBar.IncreaseTo(progress, 0F, 0F, null);

            if (status == ObbStatus.Complete)
            {
                this.WaitFor(0.2F, LeaveScreen);
            }
        }
    }
}
