/*
 * Shows a fighter's level and experience on a progress bar and animates gains across level
 * thresholds. m_State is the state on display and m_Level is the data for the level after it, null
 * at the top level. UpdateLevelInfo has to run after m_State's level changes to keep the two in
 * step. AwardExpToFighter writes experience into the live fighter state, while AnimateExp steps
 * the bar and raises OnLevelUp at each threshold it crosses.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerExpBar : MonoBehaviour, IExpBar
{
    /// <summary>
    /// Raised with a continuation at each level crossed during AnimateExp; a handler must invoke
    /// that continuation or the animation and its callback stop there. It starts as an empty
    /// delegate so it can be raised without a null check.
    /// </summary>
    public event Action<Action> OnLevelUp = delegate {};
    private ProgressBar m_ExpBar;
    private Text        m_TxtPrevLvl;
    private Text        m_TxtNextLvl;
    private Text        m_TxtExp;

    private FighterState m_State;
    private FighterLevel m_Level;

    public int Exp { get { return m_State.Exp; } }

    private void Awake()
    {
        m_ExpBar = transform.GetComponentInChildren<ProgressBar>();
        m_ExpBar.UpdatedValue += OnUpdatedExp;

        m_TxtPrevLvl = transform.FindComponent<Text>("Level/TxtPrev");
        m_TxtNextLvl = transform.FindComponent<Text>("Level/TxtNext");
        m_TxtExp     = transform.FindComponent<Text>("Exp/Txt");

        // A separate state is built from the fighter's level and exp, so the bar starts from the
        // current values without working on the live state.
        m_State = new FighterState();
        m_State.ForceLevel(GameState.Fighter.State.Level);
        m_State.AddExp(GameState.Fighter.State.Exp);

        UpdateLevelInfo();
    }

    public void AwardExpToFighter(int exp)
    {
        // Switches the bar onto the live fighter state, so the added experience and the claims
        // below land on the fighter itself.
        m_State = GameState.Fighter.State;
        UpdateLevelInfo();

        // At max level, where m_Level is null, nothing is added or claimed.
        if (m_Level != null)
        {
            int prevFighterLvl = m_Level.Level;
            m_State.AddExp(exp);
            UpdateLevelInfo();
            int levelAfterAdd  = m_State.Level + 1;

            // m_Level describes the level after the current one, so prevFighterLvl is the current
            // level plus 1. Example: at level 3, prev is 4; if the gain lifts the fighter to level
            // 5, levelAfterAdd is 6 and levels 4 and 5 are claimed. With no level gained, the loop
            // claims nothing.
            for (int l = levelAfterAdd, i = prevFighterLvl; i < l; ++i)
            {
                m_State.Claim(Singleton<Data>.Instance.Fighter.GetLevelInfo(i));
            }
        }
    }

    public void Refresh()
    {
        m_TxtNextLvl.text = StringExtensions.ToString(m_State.Level + 1, 2);
        m_TxtPrevLvl.text = StringExtensions.ToString(m_State.Level, 2);

        if (m_Level != null)
        {
            m_ExpBar.SetMax(m_Level.Exp);
            m_ExpBar.IncreaseTo(m_State.Exp);
        }
        else
        {
            // At max level the bar is shown full and both labels show the current level.
            m_ExpBar.SetMax(1);
            m_ExpBar.IncreaseTo(1);
            m_TxtNextLvl.text = m_TxtPrevLvl.text;
        }
    }

    public void AnimateExp(int exp, Action callback)
    {
        if (m_Level == null)
        {
            callback.AttemptInvoke();
            return;
        }

        // -1 marks that no threshold is reached; 0 or more means a level-up round follows with
        // that remainder.
        int extra = -1;
        int after = m_State.Exp + exp;

        //experience beyond the next level is carried over into another round after the level up
        if (after >= m_Level.Exp)
        {
            // Example: Exp 80, the next level needs 100 and the gain is 50, so after is 130, extra
            // is 30 and exp becomes 20. The bar fills by 20, then the next round adds 30.
            extra = after - m_Level.Exp;
            exp  -= extra;
        }

        Debug.Log("Current: " + m_State.Exp + "\nAdding: " + exp);

        m_State.AddExp(exp);
        if (exp > 0)
        {
            PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Xp);
        }
        
        m_ExpBar.IncreaseBy(exp, 1, 0,() =>
        {
            PrefabSingleton<SFXManager>.Instance.StopXpCounter();
            if (extra >= 0)//come back for another round of AnimateExp
            {
                PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Level);

                OnLevelUp(() =>
                {
                    // The new level's data and labels are loaded before the remainder animates
                    // against the new threshold.
                    UpdateLevelInfo();
                    Refresh();
                    AnimateExp(extra, callback);
                });
            }
            else
            {
                callback.AttemptInvoke();
            }
        });
    }

    public void StopAnimating()
    {
        m_ExpBar.StopAllTweens();
    }

    private void UpdateLevelInfo()
    {
        m_Level = Singleton<Data>.Instance.Fighter.GetLevelInfo(m_State.Level + 1);
    }

    private void OnUpdatedExp(float exp)
    {
        if (m_Level != null)
        {
            // Example: 1250 of 2000 shows as "1,250 / 2,000" under N0 formatting, with separators
            // that depend on the culture.
            m_TxtExp.text = exp.ToString("N0") + " / " + m_Level.Exp.ToString("N0");
        }
        else
        {
            m_TxtExp.text = "Max Level!";
        }
    }
}
