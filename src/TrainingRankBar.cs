/*
 * Shows a discipline's exp progress toward its current belt's requirement, the gradients of the
 * current and next belt, and a label about the belt's gatekeeper. Initialise builds a separate
 * state from the one it is given. AwardExpToFighter switches to the state returned for the fighter
 * and adds exp to it. AnimateExp tweens the bar to the new total and raises OnLevelUp, passing its
 * callback along, when the state first becomes max.
 */
using System;
using UnityEngine;
using Text = UnityEngine.UI.Text;

public class TrainingRankBar : MonoBehaviour, IExpBar
{
    [SerializeField]
    private BeltSprites m_BeltGradients;

    private RectTransform m_Transform;

    private ProgressBar m_ExpBar;

    private UnityEngine.UI.Image m_ImgPrevBg;

    private UnityEngine.UI.Image m_ImgNextBg;

    private Text m_TxtUnlocked;

    private Text m_TxtExp;

    private DisciplineState m_State;

    private TrainingRank m_Current;

    private TrainingRank m_Next;

    /// <summary>
    /// Subscribers receive the continuation and must invoke it themselves. The empty default lets
    /// the event be raised with no subscribers.
    /// </summary>
    public event Action<System.Action> OnLevelUp = _ => { };

    public int Exp
    {
        get
        {
            return m_State.Exp;
        }
    }

    private void Awake()
    {
        m_Transform = transform.ToRect();
        m_ExpBar = GetComponentInChildren<ProgressBar>();
        m_ExpBar.UpdatedValue += OnUpdatedExp;

        m_ImgPrevBg = m_Transform.FindComponent<UnityEngine.UI.Image>("Level/ImgPrevBg");
        m_ImgNextBg = m_Transform.FindComponent<UnityEngine.UI.Image>("Level/ImgNextBg");
        m_TxtUnlocked = m_ExpBar.GetRect().FindComponent<Text>("TxtUnlocked");

        m_TxtExp = m_Transform.FindComponent<Text>("Exp/Txt");
    }

    public void Initialise(DisciplineState state)
    {
        var discipline = Singleton<Data>.Instance.Training.GetDiscipline(state.Discipline);

        m_Current = discipline.GetRank(state.Belt);

        var index = discipline.Ranks.IndexOf(m_Current);
        // m_Next is null when the current rank is the discipline's last.
        m_Next = index < discipline.Ranks.Count - 1 ? discipline.Ranks[index + 1] : null;

        // Don't want to alter reference
        m_State = new DisciplineState(state.Discipline);
        // Belt and exp are copied into the new state, so the AddExp in AnimateExp changes only
        // this bar's copy.
        m_State.SetBelt(state.Belt);
        m_State.AddExp(state.Exp);

        Refresh();
    }

    public void AwardExpToFighter(int exp)
    {
        var discipline = m_State.Discipline;
        // The bar's copy is replaced by the state returned for the fighter before the exp is
        // added.
        m_State = GameState.Fighter.Training.GetDisciplineState(discipline);
        m_State.AddExp(exp);
    }

    public void Refresh()
    {
        m_ImgPrevBg.sprite = m_BeltGradients.GetImage(m_Current.Belt);
        m_ImgNextBg.sprite = m_BeltGradients.GetImage(GetNextBelt());

        m_ExpBar.SetMax(m_Current.ExpRequired);
        m_ExpBar.IncreaseTo(m_State.Exp, 0f);

        // The unlock label appears only once exp is maxed. Its text depends on whether the
        // gatekeeper is still locked by level.
        m_TxtUnlocked.SetActive(m_State.IsMax);

        int level;
        var gatekeeper = m_Current.GetGatekeeper();
        if (gatekeeper.IsLockedByLevel(out level))
        {
            m_TxtUnlocked.LocaliseText("training-bar-locked", level.ToString("N0"), gatekeeper.Name);
        }
        else
        {
            m_TxtUnlocked.LocaliseText("training-bar-unlock", gatekeeper.Name);
        }

        m_TxtUnlocked.ToUpper();
    }

    public void AnimateExp(int exp, System.Action callback)
    {
        if (exp > 0)
        {
            PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Xp);
        }

        // Max is checked before the exp is added, so OnLevelUp fires only when the state moves
        // into max, not when it was already max.
        var alreadyMax = m_State.IsMax;
        m_State.AddExp(exp);

        m_ExpBar.IncreaseTo(m_State.Exp, 1f, 0f, () =>
        {
            PrefabSingleton<SFXManager>.Instance.StopXpCounter();
            PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Level);

            if (m_State.IsMax && !alreadyMax)
            {
                OnLevelUp(callback);
            }
            else
            {
                AttemptInvoke(callback);
            }
        });
    }

    public void StopAnimating()
    {
        m_ExpBar.StopAllTweens();
    }

    private DisciplineBelt GetNextBelt()
    {
        // With no next rank, the belt value after the current one is used for the gradient.
        return m_Next == null ? m_Current.Belt + 1 : m_Next.Belt;
    }

    private void OnUpdatedExp(float exp)
    {
        // N0 formats with group separators, so 1250 of 2000 reads "1,250 / 2,000" under a culture
        // that uses commas.
        m_TxtExp.text = exp.ToString("N0") + " / " + m_Current.ExpRequired.ToString("N0");
    }
}
