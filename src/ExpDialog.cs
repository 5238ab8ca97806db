/*
 * Runs the end-of-match experience screen. Begin plays the earned stars one at a time, waits,
 * animates the exp bar up to m_TotalExp, then waits again before finishing. Each level-up the bar
 * reports plays its effects before the bar goes on. OnComplete is reached either at the end of
 * this chain or through the skip button. It shows the final state, awards the exp, brings back the
 * environment and HUD, and raises Complete. Subclasses must assign m_ExpBar before base.Awake, and
 * set m_StarCount and m_TotalExp before base.Start; a negative m_StarCount means no stars are
 * shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ExpDialog : Dialog
{
    [SerializeField] private GameObject m_ManPrefab;
    [SerializeField] private AnimationEffect m_FxCharacterLevel;
    [SerializeField] private AnimationEffect m_FxTxtLevel;
    [SerializeField] private AnimationEffect m_FxBarLevel;
    [SerializeField] private AnimationEffect m_FxBarExp;
    protected List<AnimationEffect> m_Stars;

    /// <summary>
    /// Set by the subclass before base.Awake runs, because Awake subscribes to its OnLevelUp event.
    /// </summary>
    protected IExpBar m_ExpBar;
    private FighterController m_FighterController;
    private RectButton m_BtnSkip;

    /// <summary>
    /// Guards OnComplete, which both the skip button and the end of the animation chain call, so
    /// the exp is awarded once.
    /// </summary>
    private bool m_HasBeenCompleted;

    /// <summary>
    /// Number of stars to play in; -1 means the stars are not used at all.
    /// </summary>
    protected int m_StarCount;
    protected int m_TotalExp;

    public event Action Complete = () => { };

    protected override void Awake()
    {
        base.Awake();

        // The cloned fighter lives outside this dialog's hierarchy, so the Closed handler below
        // destroys it explicitly.
        m_FighterController = m_ManPrefab.Clone<FighterController>();
        m_Stars = m_Root.FindComponents<AnimationEffect>("Stars");
        m_BtnSkip = m_Root.FindComponent<RectButton>("BtnSkip");
        m_ExpBar.OnLevelUp += OnLevelUp;

        Closed += delegate { Destroy(m_FighterController.gameObject); };
    }

    protected override void Start()
    {
        base.Start();
        Debug.Log("ExpDialog.Start()\n", this);
        // With stars in use, every star is reset to hidden so Begin can play the earned ones in.
        if (m_StarCount >= 0)
        {
            m_Stars.ForEach(s => s.PlayCustom("Hide", null));
        }

        m_FighterController.SetEquipment(GameState.Fighter.Customisation);

        // Skip stays disabled until Begin starts the sequence.
        m_BtnSkip.ToggleInteractable(false);
        m_ExpBar.Refresh();
    }

    public override void Begin()
    {
        base.Begin();

        MonoSingleton<SceneManager>.Instance.Environment.SetActive(false);
        MonoSingleton<SceneManager>.Instance.Hud.SetActive(false);

        m_BtnSkip.ToggleInteractable(true);

        // Captured so the end callback can tell whether the bar moved; the bar effect plays only
        // when the exp actually changed.
        int startExp = m_ExpBar.Exp;

        AnimateStars(0, delegate
                        {
                            this.WaitFor(1.0f, delegate
                                               {
                                                   m_ExpBar.AnimateExp(m_TotalExp, delegate
                                                                                   {
                                                                                       if (m_ExpBar.Exp != startExp)
                                                                                       {
                                                                                           m_FxBarExp.Play(OnExpBarComplete);
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           OnExpBarComplete();
                                                                                       }
                                                                                   });
                                               });
                        });
    }

    /// <summary>
    /// Plays star index, then recurses half a second later. With m_StarCount 3, stars 0, 1 and 2
    /// play 0.5s apart and the callback runs 1.5s after the start. With 0 or -1, the callback runs
    /// at once.
    /// </summary>
    private void AnimateStars(int index, System.Action callback)
    {
        if (index < m_StarCount)
        {
            m_Stars[index].Play();

            this.WaitFor(.5f, delegate
                              {
                                  AnimateStars(index + 1, callback);
                              });
        }
        else
        {
            callback.AttemptInvoke();
        }
    }

    private void OnExpBarComplete()
    {
        this.WaitFor(1.0f, OnComplete);
    }

    private void OnComplete()
    {
        if (m_HasBeenCompleted)
        {
            return;
        }

        // After this point the screen is snapped to its final state regardless of how far the
        // animations had got.
        MonoSingleton<SceneManager>.Instance.Environment.SetActive(true);
        MonoSingleton<SceneManager>.Instance.Hud.SetActive(true);

        m_BtnSkip.ToggleInteractable(false);

        m_HasBeenCompleted = true;
        // Awarding here, not when the bar finishes, means skipping still grants the full
        // m_TotalExp.
        m_ExpBar.AwardExpToFighter(m_TotalExp);

        if (m_StarCount >= 0)
        {
            for (int i = 0; i < m_Stars.Count; i++)
            {
                m_Stars[i].Stop();
                // Example: with m_StarCount 2 and three stars, stars 0 and 1 are shown and star 2
                // is hidden.
                m_Stars[i].PlayCustom(i < m_StarCount ? "Show" : "Hide", null);
            }
        }

        PrefabSingleton<SFXManager>.Instance.StopXpCounter();
        StopAllCoroutines();
        m_ExpBar.StopAnimating();
        m_FxCharacterLevel.Stop();
        m_FxTxtLevel.Stop();
        m_FxBarLevel.Stop();
        m_FxBarExp.Stop();
        m_ExpBar.Refresh();

        Complete();
    }

    /// <summary>
    /// Called by the bar at each level-up with the callback it waits on. The three effects all
    /// report to one Task built with a count of 3 and that callback.
    /// </summary>
    private void OnLevelUp(System.Action callback)
    {
        Task task = new Task(3, callback);
        m_FxBarLevel.Play(task.Increment);
        m_FxCharacterLevel.Play(task.Increment);
        ShowLevelUpText(1.0f, task.Increment);

        // Refreshes the bar half a second into the level-up, while the effects are still playing.
        this.WaitFor(0.5f, m_ExpBar.Refresh);
    }

    /// <summary>
    /// Enters the level-up text, holds it for screenDuration seconds, exits it, then runs callback.
    /// </summary>
    protected void ShowLevelUpText(float screenDuration, System.Action callback)
    {
        const TransitionDirection Direction = TransitionDirection.Forward;
        m_FxTxtLevel.Transition(TransitionType.Enter, Direction, delegate
                                                                 {
                                                                     m_FxTxtLevel.WaitFor(screenDuration, delegate
                                                                                                          {
                                                                                                              m_FxTxtLevel.Transition(TransitionType.Exit, Direction, callback);
                                                                                                          });
                                                                 });
    }

    public override void Close()
    {
        base.Close();

        // Only stops loading on the clone; the clone itself is destroyed by the Closed handler set
        // in Awake.
        m_FighterController.StopEquipmentLoading();
    }

    public override void OnBtnPrimary(Interaction eventData)
    {
        base.OnBtnPrimary(eventData);
        
        OnBtnClose(eventData);
    }

    /// <summary>
    /// Jumps straight to completion; the flag in OnComplete makes the later natural end a no-op.
    /// </summary>
    public void OnBtnSkip(Interaction eventData)
    {
        OnComplete();
    }
}
