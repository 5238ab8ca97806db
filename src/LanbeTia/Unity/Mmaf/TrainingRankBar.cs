/*
 * Shows a discipline's rank progress: the current and next belt, experience towards the rank's
 * requirement and a gatekeeper-session message. Initialise resolves the rank from the global
 * training data and keeps a private DisciplineState copy. AwardExpToFighter swaps in the fighter's
 * live state and adds experience to it. AnimateExp adds to whichever state is held and tweens the
 * bar, raising OnLevelUp when the gain reaches max.
 */
using System;
using UnityEngine;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingRankBar : MonoBehaviour, IExpBar
    {
        [SerializeField]
        BeltSprites m_BeltGradients;

        RectTransform m_Transform;

        ProgressBar m_ExpBar;

        Image m_ImgPrevBg;
        Image m_ImgNextBg;

        Text m_TxtUnlocked;
        Text m_TxtExp;

        DisciplineState m_State;
        TrainingRank m_Current;
        TrainingRank m_Next;

        #region Events
        /// <summary>
        /// On level-up the completion callback is passed here instead of being invoked, so it runs
        /// only if a handler calls it; the empty default allows raising without a null check.
        /// </summary>
        public event Action<Action> OnLevelUp = arg => { };
        #endregion // Events

        public int Exp { get { return m_State.Exp; } }

        void Awake()
        {
            m_Transform = transform.ToRect();
            m_ExpBar = GetComponentInChildren<ProgressBar>();
            m_ExpBar.UpdatedValue += OnUpdatedExp;

            m_ImgPrevBg = m_Transform.FindComponent<Image>("Level/ImgPrevBg");
            m_ImgNextBg = m_Transform.FindComponent<Image>("Level/ImgNextBg");

            m_TxtUnlocked = m_ExpBar.GetRect().FindComponent<Text>("TxtUnlocked");
            m_TxtExp = m_Transform.FindComponent<Text>("Exp/Txt");
        }

        public void Initialise(DisciplineState state)
        {
            var discipline = Singleton<Data>.Instance.Training.GetDiscipline(state.Discipline);
            m_Current = discipline.GetRank(state.Belt);
            var i = discipline.Ranks.IndexOf(m_Current);
            // The last rank has no next one; with 5 ranks and the current at index 4, m_Next is
            // null.
            m_Next = i < (discipline.Ranks.Count - 1) ? discipline.Ranks[i + 1] : null;
            // A fresh state copies the belt and exp, so later AddExp calls leave the passed-in
            // state untouched.
            m_State = new DisciplineState(state.Discipline);
            m_State.SetBelt(state.Belt);
            m_State.AddExp(state.Exp);

            Refresh();
        }

        public void AwardExpToFighter(int exp)
        {
            var discipline = m_State.Discipline;
            // Replaces the display copy with the fighter's own state from GameState, so the exp is
            // added there.
            m_State = GameState.Fighter.Training.GetDisciplineState(discipline);
            m_State.AddExp(exp);
        }

        public void Refresh()
        {
            m_ImgPrevBg.sprite = m_BeltGradients.GetImage(m_Current.Belt);
            m_ImgNextBg.sprite = m_BeltGradients.GetImage(GetNextBelt());
            m_ExpBar.SetMax(m_Current.ExpRequired);
            m_ExpBar.IncreaseTo(m_State.Exp);

            // The unlock text appears only once the state is at max.
            m_TxtUnlocked.SetActive(m_State.IsMax);

            int req;
            var session = m_Current.GetGatekeeper();

            // When the gatekeeper session is level-locked, req is filled in and shown in the
            // locked message.
            if (session.IsLockedByLevel(out req))
            {
                m_TxtUnlocked.LocaliseText(
                    "training-bar-locked", req.ToString("N0"), session.Name);
            }
            else
            {
                m_TxtUnlocked.LocaliseText(
                    "training-bar-unlock", session.Name);
            }

            m_TxtUnlocked.ToUpper();
        }

        public void AnimateExp(int exp, Action callback)
        {
            // Captured before AddExp so the completion action can tell whether this gain is what
            // reached max.
            var alreadyMax = m_State.IsMax;

            if (exp > 0 && !alreadyMax)
            {
                // The xp sound plays only for a positive gain made below max.
                PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Xp);
            }

            m_State.AddExp(exp);
            var action = new Action(() =>
            {
                PrefabSingleton<SFXManager>.Instance.StopXpCounter();
                PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Level);

                if (m_State.IsMax && !alreadyMax)
                {
                    OnLevelUp(callback);
                }
                else
                {
                    PrefabSingleton<SFXManager>.Instance.StopXpCounter();
                    callback.AttemptInvoke();
                }
            });

            // The bar tweens to the updated total and runs the completion action when it finishes.
            m_ExpBar.IncreaseTo(m_State.Exp, 1f, callback: action);
            
        }

        public void StopAnimating()
        {
            m_ExpBar.StopAllTweens();
        }

        DisciplineBelt GetNextBelt()
        {
            // After the last rank there is no next entry, so the enum value after the current belt
            // is used for the next image.
            return m_Next == null ? m_Current.Belt + 1 : m_Next.Belt;
        }

        void OnUpdatedExp(float exp)
        {
            // Rewritten on every bar update; 1234.6 of 5000 shows as 1,235 / 5,000 in an English
            // culture.
            m_TxtExp.text = exp.ToString("N0") + " / " + m_Current.ExpRequired.ToString("N0");
        }
    }
}
