/*
 * Tutorial screen where the player picks disciplines before training starts, with server messages
 * and toasts turned off. Awake connects the continue button to the ChooseDisciplinePanel and
 * initialises it with the fighter. BeginHud brings the screen in and opens the tutorial event
 * dialog once input is back, and the continue handler commits the choice and moves on to
 * discipline select.
 */
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialDisciplineHud : HudController
    {
        protected RectButton m_BtnContinue;
        protected ChooseDisciplinePanel m_DisciplinePanel;

        protected override bool HandleServerMessages
        {
            get
            {
                return false;
            }
        }

        protected override bool AllowToast
        {
            get
            {
                return false;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_BtnContinue = m_Transform.FindComponent<RectButton>("BtnContinue");

            m_DisciplinePanel = GetComponentInChildren<ChooseDisciplinePanel>();
            m_DisciplinePanel.SetBtnContinue(m_BtnContinue);
            m_DisciplinePanel.Initialise(GameState.Fighter);
        }

        public override void BeginHud()
        {
            base.BeginHud();
            BeginScreen(true, () =>
            {
                // load event dialog
                PrefabSingleton<TutorialManager>.Instance.Event();
            });
        }

        protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
        {
            // Input returns only when both the base entrance and the panel's Show finish, because
            // the base is told not to enable input itself.
            var task = new Task(2, () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                callback.AttemptInvoke();
            });
            base.BeginScreen(false, () => task.Increment());
            m_DisciplinePanel.Show(TransitionDirection.Forward, ()=> task.Increment());
        }

        public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback)
        {
            var task = new Task(2, callback);
            base.Transition(type, direction, () => task.Increment());
            m_DisciplinePanel.Transition(type, direction, ()=> task.Increment());
        }

        public void OnBtnContinue(Interaction eventData)
        {
            // Training progress is reset and disciplines are set up from the fighter's state
            // before the picks are read, so PrimaryDisciplines must hold at least two entries.
            // SessionSelectHud's OnScreenBegun reacts to the ChooseDisciplines stage set below.
            GameState.Fighter.Training.Reset();
            FighterCreationHud.InitialiseDisciplines(GameState.Fighter);

            var d1 = GameState.Fighter.State.PrimaryDisciplines[0];
            var d2 = GameState.Fighter.State.PrimaryDisciplines[1];
            Singleton<MMAFAnalytics>.Instance.Tutorial("disciplineSelect:1:" + d1);
            Singleton<MMAFAnalytics>.Instance.Tutorial("disciplineSelect:2:" + d2);
            PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.ChooseDisciplines);
            ToScreen<DisciplineSelectHud>(true, TransitionDirection.Forward);
        }
    }

}
