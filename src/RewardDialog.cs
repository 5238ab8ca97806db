/*
 * Shows a reward and grants it as soon as it is initialised. Input is blocked until the reward
 * panel finishes its presentation. Begin hides the environment and HUD, and the primary button
 * restores them once the PreExit animation ends. Only then does the base close handling run.
 */
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class RewardDialog : Dialog
{
    private AnimationEffect m_FxTitle;
    private RewardPanel m_RewardPanel;

    /// <summary>
    /// Whether the shown reward may be doubled; set by the caller before Initialise.
    /// </summary>
    public bool IsDoubleable { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        m_FxTitle = m_Root.FindComponent<AnimationEffect>("FxTitle");
        m_BtnPrimary = m_Root.FindComponent<RectButton>("BtnPrimary");
        m_RewardPanel = GetComponent<RewardPanel>();
    }

    public void Initialise(Reward reward)
    {
        // Input stays off while the panel animates; the completion delegate turns it back on.
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
        m_RewardPanel.Initialise(reward, delegate { MonoSingleton<ButtonManager>.Instance.ToggleInput(true); });
        // The reward is granted when it is shown, before any button press. Achievements are then
        // re-initialised and sent so the new reward counts toward them.
        reward.Award();
        GameState.User.Achievements.Initialise();
        Singleton<Data>.Instance.Achievements.SendAchievements();
    }

    /// <summary>
    /// Shows the quest's first reward; any further rewards are granted with it, then the quest is
    /// claimed.
    /// </summary>
    public void Initialise(Quest quest)
    {
        // The quest must hold at least one reward; index 0 is read without a check.
        Initialise(quest.Rewards[0]);
        for (int i = 1; i < quest.Rewards.Count; i++)
        {
            quest.Rewards[i].Award();
        }
        quest.Claim();
    }

    public void ToggleDoubleable(bool state)
    {
        IsDoubleable = state;
    }

    public override void Begin()
    {
        base.Begin();

        MonoSingleton<SceneController>.Instance.Environment.SetActive(false);
        MonoSingleton<SceneController>.Instance.Hud.SetActive(false);
    }

    public override void OnBtnPrimary(Interaction eventData)
    {
        // Input is blocked during PreExit, and the base handling runs only after the animation
        // ends.
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
        m_Animation.Play("PreExit", delegate
                                    {
                                        MonoSingleton<SceneController>.Instance.Environment.SetActive(true);
                                        MonoSingleton<SceneController>.Instance.Hud.SetActive(true);
                                        MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
                                        base.OnBtnPrimary(eventData);
                                    });
    }

    public void OnTitleEnter()
    {
        // Plays the title transition with no completion callback.
        m_FxTitle.Transition(TransitionType.Enter, TransitionDirection.Forward, null);
    }

    public void OnTitleExit()
    {
        m_FxTitle.Transition(TransitionType.Exit, TransitionDirection.Forward, null);
    }
}
