/*
 * Plays success and fail reactions for minigame fighters, optionally mirrored on a partner
 * animator. Each reaction draws a State from its MinigameObjectState picker, sets it and fires
 * Play, and starts a coroutine that clears particles once the clip ends. It then calls back after
 * half a second. Successes also spawn particles for the current discipline and minigame.
 * Initialise supplies the partner animator and the object flag.
 */
#region Using Statements
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
#endregion

public class MinigameFighterController : FighterController
{
    #region Extra Variables
    /// <summary>
    /// Random picker over two states that limits repeats. Drawing the same value as the previous
    /// draw removes it from the pool, so the next draw must differ. When min equals max, the list
    /// holds two copies and every draw returns that value.
    /// </summary>
    protected class MinigameObjectState
    {
        private const int RepeatCount = 1;

        private List<int> m_States;
        private List<int> m_CurrentStates;

        public int Counter { get; set; }
        public int Current { get; set; }

        public MinigameObjectState(int min, int max)
        {
            Counter = 0;
            Current = 0;

            m_States = new List<int>() { min, max };
            m_CurrentStates = new List<int>() { min, max };
        }

        /// <summary>
        /// Trace with states {1, 2} and Current 0: drawing 1 differs, so the pool refills to {1,
        /// 2}. Drawing 1 again raises Counter to 1, which removes 1 and leaves {2}. The next draw
        /// is 2, which differs, so the pool refills.
        /// </summary>
        public int GetRandom()
        {
            int rand = Utilities.GetRandomElement(m_CurrentStates);

            if (rand == Current)
            {
                Counter++;
                if (Counter >= RepeatCount)
                {
                    Counter = 0;
                    m_CurrentStates.Remove(rand);

                    // The pool can only empty when both entries hold the same value.
                    if (m_CurrentStates.Count == 0)
                        m_CurrentStates.AddRange(m_States);
                }
            }
            else
            {
                m_CurrentStates.Clear();
                m_CurrentStates.AddRange(m_States);
            }

            Current = rand;

            return Current;
        }
    }
    #endregion

    #region Member Variables
    protected const float WaitTime = 0.5f;

    protected MinigameObjectState m_Success;
    protected MinigameObjectState m_Fail;
    /// <summary>
    /// Partner animator mirrored during reactions; when null, only this fighter animates.
    /// </summary>
    protected Animator m_OtherAnimator;

    /// <summary>
    /// When false, both animators get AverageAvatar and fail reactions are mirrored too; when true,
    /// the partner mirrors only successes.
    /// </summary>
    private bool m_IsObject;
    #endregion

    #region Properties
    public Avatar AverageAvatar { get; set; }
    #endregion

    #region Monobehaviour Functions
    protected override void Awake()
    {
        base.Awake();

        // Success draws from states 1 and 2 and fail from 3 and 4; subclasses replace these
        // pickers after calling base.Awake.
        m_Success = new MinigameObjectState(1, 2);
        m_Fail = new MinigameObjectState(3, 4);
    }
    #endregion

    #region Library Functions
    public virtual void Initialise(Animator otherAnimator, bool isObject = true)
    {
        m_IsObject = isObject;

        if (otherAnimator != null)
        {
            m_OtherAnimator = otherAnimator;

            if (!m_IsObject)
            {
                m_OtherAnimator.avatar = AverageAvatar;
                m_Animator.avatar = AverageAvatar;
            }
        }
    }

    public virtual void PlaySuccess(Action callback)
    {
        // Cancels the particle cleanup pending from the previous reaction, so the new coroutine
        // measures the new clip.
        StopAllCoroutines();

        int state = m_Success.GetRandom();

        SetState(state);
        DoEffects(state);

        m_Animator.SetTrigger("Play");
        if (m_OtherAnimator != null)
        {
            m_OtherAnimator.SetInteger("State", state);
            m_OtherAnimator.SetTrigger("Play");
        }

        StartCoroutine(OnAnimationFinished());
        this.WaitFor(0.5f, callback);
    }

    public virtual void PlayFail(Action callback)
    {
        StopAllCoroutines();

        int state = m_Fail.GetRandom();

        SetState(state);

        m_Animator.SetTrigger("Play");
        if (m_OtherAnimator != null && !m_IsObject)
        {
            m_OtherAnimator.SetInteger("State", state);
            m_OtherAnimator.SetTrigger("Play");
        }

        StartCoroutine(OnAnimationFinished());
        this.WaitFor(0.5f, callback);
    }

    private void DoEffects(int state)
    {
        Discipline disc = Singleton<TrainingInfo>.Instance.Discipline.Type;
        MinigameType type = Singleton<TrainingInfo>.Instance.GetSessionAs<MinigameSession>().Type;
        PrefabSingleton<EffectManager>.Instance.SpawnMinigameParticle(this, type, disc, state);
    }

    /// <summary>
    /// Waiting to the end of the frame lets the state info reflect the new clip. Example: a
    /// 1.2-second clip clears particles after 1.25 seconds.
    /// </summary>
    private IEnumerator OnAnimationFinished()
    {
        // Give the anim state machine a chance to advance to new state...
        yield return new WaitForEndOfFrame();

        AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
        float time = info.length;

        yield return new WaitForSeconds(time + 0.05f);

        ClearParticles();
    }

    /// <summary>
    /// With includeTag true, only effects tagged "Effect" are cleared; with false, every
    /// EffectHandler below is. Two-stage handlers are force-stopped, and the rest are cleaned.
    /// </summary>
    public void ClearParticles(bool includeTag = true)
    {
        List<EffectHandler> effects = GetComponentsInChildren<EffectHandler>().ToList();

        for (int i = 0; i < effects.Count; i++)
        {
            if (effects[i].tag == "Effect" || !includeTag)
            {
                TwoStageParticleHandler particles = effects[i] as TwoStageParticleHandler;

                if (particles == null)
                    effects[i].Clean();
                else
                    particles.ForceStop();
            }
        }
    }
    #endregion
}
