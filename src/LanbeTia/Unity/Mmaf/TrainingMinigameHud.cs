/*
 * Runs the HUD for a training minigame, with the session read from the shared TrainingInfo.
 * BeginHud sets the session and the objective display before the base HUD starts. Once the screen
 * has begun, a minigame is spawned and its multiplier, score and feedback events are wired here.
 * The intro dialog is shown only the first time each minigame type is played. Quitting clears the
 * training info and returns to session select; finishing goes to the rewards screen.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingMinigameHud : MinigameHud
    {
        protected override bool HandleServerMessages
        {
            get { return false; }
        }

        protected override bool AllowToast
        {
            get { return false; }
        }

        public override void BeginHud()
        {
            // Set before base.BeginHud so the session and objectives are in place when the base
            // HUD starts.
            m_Session = Singleton<TrainingInfo>.Instance.GetSessionAs<MinigameSession>();
            m_ObjectiveDisplay.Initialise(m_Session.Objectives);
            base.BeginHud();
        }

        protected override void SetHighscore()
        {
            m_TxtHighScore.text = GameState.Fighter.Training.GetHighScore(m_Session.Id).ToString("N0");
        }

        protected override void OnScreenBegun()
        {
            m_Minigame = CanvasSingleton<MinigameManager>.Instance.SpawnGame();
            m_Minigame.MultiplierChanged += OnMultiplierChanged;
            m_Minigame.ScoreChanged += OnScoreChanged;
            m_Minigame.TextFeedback += m_Fx.PlayFx;
            m_Minigame.SetDaily(false);

            var session = Singleton<TrainingInfo>.Instance.GetSessionAs<MinigameSession>();
            m_Minigame.Initialise(this, session);

            base.OnScreenBegun();
        }

        protected override Dialog ShowIntroDialog(Action callback)
        {
            // The type is marked finished as soon as its intro opens, so later runs skip straight
            // to the callback and return null.
            if (!GameState.User.Tutorial.IsMinigameFinished(m_Session.Type))
            {
                GameState.User.Tutorial.MinigameFinished(m_Session.Type);
                string minigameName = m_Session.Type.ToString().ToLower();
                string dialogText = string.Format("minigame-intro-{0}", minigameName);
                var dialog = CanvasSingleton<Dialogger>.Instance.Narrative();
                dialog.InitialiseCoach(dialogText, callback);
                return dialog;
            }
            callback.AttemptInvoke();
            return null;
        }

        protected override void LeaveMinigame(bool quit, bool clear)
        {
            // The clear flag passed to the base is always true, whatever the caller gave.
            base.LeaveMinigame(quit, true);
            if (quit)
            {
                Singleton<TrainingInfo>.Instance.Clear();
                ToScreen<SessionSelectHud>();
            }
            else
            {
                ToScreen<RewardsHud>();
            }
        }

        protected override void SetScore()
        {
            // The high score for this session id is set from the minigame's final score.
            GameState.Fighter.Training.SetHighScore(m_Session.Id, m_Minigame.Score);
        }
    }
}
