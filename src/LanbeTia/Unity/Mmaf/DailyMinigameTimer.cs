/*
 * Drives the daily minigame button and its countdown. On Start it asks the server for the seconds
 * until the day resets, stores the reset time in Game.ServerReset, fetches the minigame prizes and
 * passes them to DailyLeaderboardHud, and m_GotPrizes records whether that fetch worked. One Timer
 * alternates between two targets: one hour before the reset, with the info text hidden, and the
 * reset itself, with the info text shown. Each completion handler swaps the Complete subscription
 * to the other handler. A tap logs analytics, asks for login if needed, and then raises OnPressed
 * only if the prizes loaded; otherwise it shows a failure dialog.
 */
namespace LanbeTia.Unity.Mmaf
{
    using LanbeTia.Unity.Json;
    using UnityEngine;
    using UnityEngine.UI;

    public class DailyMinigameTimer : MonoBehaviour
    {
        [SerializeField]
        private RectButton m_BtnMinigame;
        [SerializeField]
        private string m_Analytic;

        private Timer m_GameTimer;
        private Text m_TxtInfo;
        private Text m_TxtTime;

        private bool m_GotPrizes;

        /// <summary>
        /// Starts as a no-op, so it can be invoked when nothing has subscribed.
        /// </summary>
        public System.Action<Interaction> OnPressed = eventData => { };

        private void Awake()
        {
            m_TxtInfo = transform.FindComponent<Text>("TxtInfo");
            m_TxtTime = transform.FindComponent<Text>("TxtTime");

            m_GotPrizes = false;

            // Created at zero and left off until Start's server callback has a usable reset time.
            m_GameTimer = new Timer(0.0f);
            m_TxtTime.text = "00:00:00";

            m_BtnMinigame.OnTap.End.AddListener(OnBtnPressed);
        }

        private void Start()
        {
            m_TxtInfo.LocaliseText("btn-dailychallenge-info");
            m_TxtInfo.SetActive(false);

            GetServerDay(() =>
            {
                // Year 1 is DateTime.MinValue, which the GetDay failure path sets. In that case
                // the timer is never started and the text stays "00:00:00".
                if (Game.ServerReset.Year != 1)
                {
                    // Calling this directly starts the first phase, counting toward one hour
                    // before the reset.
                    OnResetTimerComplete();
                    m_GameTimer.Toggle(true);
                }
            });
        }

        private void Update()
        {
            // Advanced by each frame's elapsed time.
            m_GameTimer.Update(Time.deltaTime);

            if (m_GameTimer.IsEnabled)
            {
                m_TxtTime.text = m_GameTimer.GetHourMinuteSecondString(m_TxtTime.text);
            }
        }

        private void GetServerDay(System.Action callback)
        {
            // Cleared before the request, so a tap during the fetch shows the failure dialog.
            m_GotPrizes = false;

            MonoSingleton<Kimura>.Instance.GetDay((day, seconds) =>
            {
                // Update the game's reset day
                Game.ServerReset = Game.Time.AddSeconds(seconds);

                GetMinigamePrizes(() =>
                {
                    m_GotPrizes = true;
                    callback.AttemptInvoke();

                }, () =>
                {
                    m_GotPrizes = false;
                    callback.AttemptInvoke();
                });

            }, () =>
            {
                // Marks the reset time as unknown for the Year check in Start.
                Game.ServerReset = System.DateTime.MinValue;
                callback.AttemptInvoke();
            });
        }

        private void GetMinigamePrizes(System.Action callback, System.Action fail)
        {
            // Unity's destroyed-object check: stops the prize request when the component was
            // destroyed while the day request was pending.
            if (this == null)
            {
                return;
            }

            MonoSingleton<Kimura>.Instance.GetMinigamePrizes(data =>
            {
                DailyLeaderboardHud.SetupPrizes(data);
                callback.AttemptInvoke();

            }, () =>
            {
                // A failed prize fetch replaces the reset time from GetDay with the current time.
                Game.ServerReset = Game.Time;
                fail.AttemptInvoke();
            });
        }

        private void CheckSuccess(Interaction eventData)
        {
            if (m_GotPrizes)
            {
                OnPressed.AttemptInvoke(eventData);
            }
            else
            {
                Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                dialog.SetTitle("dailychallenge-fail");
                dialog.SetText("dailychallenge-fail");
            }
        }

        private void OnBtnPressed(Interaction eventData)
        {
            // Logged before the login check, so taps by users who are not logged in are counted
            // too.
            Singleton<MMAFAnalytics>.Instance.Button("dailyMinigame:" + m_Analytic);

            if (GameState.User.Network.LoggedIn)
            {
                CheckSuccess(eventData);
            }
            else
            {
                CanvasSingleton<Dialogger>.Instance.Login(() =>
                {
                    // Closes the login dialog before the prize check goes on.
                    CanvasSingleton<Dialogger>.Instance.DestroyDialog(null);
                    CheckSuccess(eventData);
                });
            }
        }

        /// <summary>
        /// Ends the pre-reset phase by counting down to ServerReset itself and showing the info
        /// text.
        /// </summary>
        private void OnPlayTimerComplete()
        {
            System.DateTime target = Game.ServerReset;
            float remainingSeconds = (float)target.TimeRemaining().TotalSeconds;

            m_GameTimer.Initialise(remainingSeconds);
            // Swapping the subscriptions makes the next completion run the other phase. Without
            // the removal, both handlers would run.
            m_GameTimer.Complete -= OnPlayTimerComplete;
            m_GameTimer.Complete += OnResetTimerComplete;

            m_TxtInfo.SetActive(true);
        }

        private void OnResetTimerComplete()
        {
            // For example, with a reset at 10:00 and the time now 07:30, this counts 5400 seconds
            // to 09:00. OnPlayTimerComplete then counts 3600 seconds to 10:00.
            System.DateTime target = Game.ServerReset.AddHours(-1);
            float remainingSeconds = (float)target.TimeRemaining().TotalSeconds;

            m_GameTimer.Initialise(remainingSeconds);
            m_GameTimer.Complete += OnPlayTimerComplete;
            m_GameTimer.Complete -= OnResetTimerComplete;

            m_TxtInfo.SetActive(false);
        }
    }
}
