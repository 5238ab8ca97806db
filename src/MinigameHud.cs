/*
 * HUD screen that wraps a minigame: Start loads the session, objectives, high score and coach
 * intro, then spawns the minigame, subscribes to its events and initialises it. A countdown effect
 * raises the "Go" event, which starts the minigame and enables input; when the game timer ends it
 * saves the high score, shows the coach outro, then destroys the minigame and moves to the rewards
 * screen. Pausing freezes time scale and sound effects and offers quitting to session select, and
 * resuming a running game first replays a countdown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MinigameHud : HudController {

    protected override bool GlutenIntolerant {
        get {
            return true;
        }
    }

    const string CountdownEvent = "Go";

    [SerializeField]
    ComboEffect m_FxCountdown;

    [SerializeField]
    AnimationEffect m_FxResume;

    MinigameSession
        m_Session;

    Minigame
        m_Minigame;

    TrainingObjectives
        m_Objectives;

    RectTransform
        m_RectTitle;

    RectButton
        m_BtnInput,
        m_BtnPause;

    Image
        m_ImgCoach;

    Text
        m_TxtCoach,
        m_TxtMultiplier,
        m_TxtScore,
        m_TxtHighScore,
        m_TxtTime;

    ObjectiveDisplay
        m_ObjectiveDisplay;

    MinigameTextEffects
        m_Fx;

    #region initialisation

    protected override void Awake() {
        base.Awake();

        m_RectTitle = m_Transform.FindRect("Title");
        
        m_BtnInput = m_Transform.FindComponent<RectButton>("BtnInput");
        // The pause button is the RectButton on the title bar itself.
        m_BtnPause = m_RectTitle.GetComponent<RectButton>();

        m_TxtMultiplier = m_RectTitle.FindComponent<Text>("Multiplier/TxtMultiplier");
        m_TxtScore = m_RectTitle.FindComponent<Text>("Score/TxtScore");
        m_TxtHighScore = m_RectTitle.FindComponent<Text>("HighScore/TxtHighScore");
        m_TxtTime = m_RectTitle.FindComponent<Text>("Timer/TxtTime");
        m_ImgCoach = m_Transform.FindComponent<Image>("Coach/ImgCoach");
        m_TxtCoach = m_Transform.FindComponent<Text>("Coach/SpeechBubble/Txt");

        m_ObjectiveDisplay = GetComponentInChildren<ObjectiveDisplay>();
        m_Fx = GetComponentInChildren<MinigameTextEffects>();
    }

    protected override void Start() {
        base.Start();
        
        m_Session = Singleton<TrainingInfo>.Instance.GetSessionAs<MinigameSession>();

        m_ObjectiveDisplay.Initialise(m_Session.Objectives);

        m_TxtHighScore.text = GameState.Fighter.Training.GetHighScore(m_Session.Id).ToString("N0");

        // Shows starting values before any minigame exists; the score handler also writes the
        // shared score and refreshes objectives.
        OnScoreChanged(0);
        OnMultiplierChanged(1);

        var minigameType = m_Session.Type.ToString().ToLower();

        var coach = GameState.Fighter.Team.CurrentTeam.HeadCoach;
        m_ImgCoach.LoadAndApplyIcon(coach.SpriteId, coach.LoadImage);

        // The key is built from the lowercased session type, so every minigame type needs its own
        // intro string.
        m_TxtCoach.LocaliseText(string.Format("training-minigame-{0}-intro", minigameType));

        MonoSingleton<SceneManager>.Instance.Environment.ToggleAllPlebs(false);

        // Input stays off until the countdown finishes in OnCountdownComplete.
        m_BtnInput.ToggleInteractable(false);

        BeginScreen(true, () => {
            m_Minigame = PrefabSingleton<MinigameManager>.Instance.SpawnGame(m_Session);
            // Handlers are attached before Initialise so its initial timer, multiplier and score
            // events reach this HUD.
            m_Minigame.GameTimerComplete += OnGameTimerComplete;
            m_Minigame.MultiplierChanged += OnMultiplierChanged;
            m_Minigame.ScoreChanged += OnScoreChanged;
            m_Minigame.TimerChanged += OnTimerChanged;
            m_Minigame.TextFeedback += m_Fx.PlayFx;

            m_Minigame.Initialise();

            GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.SessionSelect);
            GameState.User.Tutorial.IncreaseOnboardingCount(TutorialArea.SessionSelect);
            
            WaitFor(2f, () => {
                m_FxCountdown.RegisterEvent(CountdownEvent, OnCountdownComplete);
                m_FxCountdown.Play();
                PrefabSingleton<SFXManager>.Instance.MinigameCountdown();
                
                // The coach panel hides 3 s after the countdown starts, 5 s after the minigame was
                // spawned.
                WaitFor(3f, () => {
                    m_Animation.Play("HideCoach");
                });
            });
        });
    }
    #endregion
    #region screen transitions
    void ClearHud() {
        PrefabSingleton<SFXManager>.Instance.StopMinigameCountdown();
        PrefabSingleton<SFXManager>.Instance.StopTenSecLeft();
        m_TxtTime.text = string.Empty;
        m_ObjectiveDisplay.Toggle(false);
        m_RectTitle.SetActive(false);
        m_FxCountdown.Stop();
        m_FxCountdown.SetActive(false);
        // Stops coroutines this HUD runs, including the timer pulse it started.
        StopAllCoroutines();
    }
    #endregion

    void OnCountdownComplete() {
        m_FxCountdown.RemoveEvents(CountdownEvent);
        m_Minigame.StartMinigame();
        m_BtnInput.ToggleInteractable(true);
        // The warning fires ten seconds before the end; a 60 s session triggers it 50 s after the
        // start.
        float startCounting = m_Session.TimerLength - 10f;
        WaitFor(startCounting, () => {
            PrefabSingleton<SFXManager>.Instance.TenSecLeft();
            m_TxtTime.color = Color.red;
            StartCoroutine(m_Minigame.PulseTimer());
        });
    }

    void OnGameTimerComplete() {
        // Both buttons are locked first so no input or pause can reach a minigame that is ending.
        m_BtnInput.ToggleInteractable(false);
        m_BtnPause.ToggleInteractable(false);
        m_Minigame.EndMinigame();

        /// Save the player's high score for this session.
        GameState.Fighter.Training.SetHighScore(m_Session.Id, m_Minigame.Score);

        var completedObjectivesCount = Singleton<TrainingInfo>.Instance.GetCompletedObjectives(forceRefresh: false).Count;
        
        // The outro key ends in the number of completed objectives, e.g. 2 gives
        // "training-minigame-outro-2".
        m_TxtCoach.LocaliseText(string.Format("training-minigame-outro-{0}", completedObjectivesCount));
        
        WaitFor(2f, () => {
            m_Animation.Play("ShowCoach", () => {
                // The coach shows 2 s after the end, and teardown and the move to rewards follow 5
                // s after that animation completes.
                WaitFor(5f, () => {
                    ClearHud();
                    PrefabSingleton<MinigameManager>.Instance.DestroyMinigame();
                    ToScreen<RewardsHud>(destroyCurrent: true, overrideDirection: TransitionDirection.Forward);
                });
            });
        });
    }

    void OnMultiplierChanged(int multiplier) {
        // Shown with an "x" prefix and no decimals, e.g. multiplier 3 shows "x3".
        m_TxtMultiplier.text = "x" + multiplier.ToString("N0");
    }

    void OnScoreChanged(int score) {
        Singleton<TrainingInfo>.Instance.MinigameCurrentScore = score;
        m_ObjectiveDisplay.Refresh();
        m_TxtScore.text = score.ToString("N0");
    }

    void OnTimerChanged(float timeLeft) {
        // Converts the remaining seconds to a TimeSpan for display.
        var timeSpan = TimeSpan.FromSeconds(timeLeft);
        m_TxtTime.text = StringExtensions.ToString(timeSpan, "ss:mm");
    }
    #region event handling
    public void OnBtnInput(Interaction eventData) {
        // Input is forwarded only while the minigame allows it.
        if (m_Minigame.InputActive) {
            m_Minigame.OnBtnInput(eventData);
        }
    }

    public void OnBtnPause(Interaction eventData) {
        // A time scale of 0 makes Time.deltaTime 0, so the minigame timer and rotation stop while
        // the dialog is open.
        Time.timeScale = 0;
        ToggleSFX(false);

        var gymCombatDirector = new GymCombatDirector();
        var dialog = PrefabSingleton<Dialogger>.Instance.Pause();

        dialog.SetBtnSecondaryText("quit-secondary");
        dialog.SetBtnPrimaryText("quit-primary");

        dialog.SetTitle(gymCombatDirector.QuitTitle);
        dialog.SetText(gymCombatDirector.QuitBody);
        
        dialog.BtnClose += ResumeGame;
        
        dialog.BtnPrimary += () => {
            // Quitting restores normal time, logs a failed training entry built from discipline
            // type and session id, and clears the minigame and training state before returning to
            // session select.
            Time.timeScale = 1;

            PrefabSingleton<Dialogger>.Instance.CloseDialog();
            Singleton<MMAFAnalytics>.Instance.Training(string.Concat("fail:", Singleton<TrainingInfo>.Instance.Session.Discipline.Type, ":", Singleton<TrainingInfo>.Instance.Session.Id));

            ClearHud();
            PrefabSingleton<MinigameManager>.Instance.DestroyMinigame();
            Singleton<TrainingInfo>.Instance.Clear();
            GameState.User.SetStatus(PlayerStatus.InGym);
            ToScreen<SessionSelectHud>(destroyCurrent: true, overrideDirection: TransitionDirection.Forward);
        };
    }

    void ResumeGame() {
        PrefabSingleton<Dialogger>.Instance.CloseDialog();
        // A running game resumes through a countdown: all button input stays blocked and time
        // stays frozen until the effect raises its "Go" event. Before the start or after the end,
        // time resumes at once.
        if (m_Minigame.GameTimer.IsEnabled) {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
            m_FxResume.RegisterEvent(CountdownEvent, () => {
                m_FxResume.RemoveEvents(CountdownEvent);
                Time.timeScale = 1;
                MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
                ToggleSFX(true);
            });
            m_FxResume.Play();
        }
        else {
            Time.timeScale = 1;
            ToggleSFX(true);
        }
    }

    void ToggleSFX(bool state) {
        var sounds = PrefabSingleton<Audio>.Instance.GetAllSounds(Audio.Type.SFX);
        for (int i = 0; i < sounds.Count; i++) {
            // Every sound effect except the clip named "cta_purchase" is paused or resumed.
            if (sounds[i].Clip.name != "cta_purchase") {
                if (!state) {
                    sounds[i].PauseSound();
                }
                else {
                    sounds[i].ResumeSound();
                }
            }
        }
    }
    #endregion
    #region server message handling
    protected override void HandleServerMessage()
    {
    }
    #endregion
}
