/*
 * Animates a minigame fighter and an optional second animator, which is either an opponent or an
 * object. Initialise stores the other animator and, when it is not an object, gives both
 * AverageAvatar. SetSession supplies the minigame and discipline used to pick particles.
 * PlaySuccess and PlayFail draw a State from a MinigameObjectState and fire Play. Each then starts
 * a coroutine that clears tagged particles once the clip ends, and invokes the callback after
 * WaitTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanbeTia.Unity.Mmaf
{
    public class MinigameFighterController : FighterController
    {
        protected const float WaitTime = 0.5f;
        protected MinigameObjectState m_Success;
        protected MinigameObjectState m_Fail;
        public Avatar AverageAvatar { get; set; }
        protected Animator m_OtherAnimator;

        private bool m_IsObject;
        private MinigameType m_Minigame;
        private Discipline m_Discipline;

        protected override void Awake()
        {
            base.Awake();
            // Success draws from states 1 and 2 and failure from 3 and 4; subclasses replace these
            // after base.Awake.
            m_Success = new MinigameObjectState(1, 2);
            m_Fail = new MinigameObjectState(3, 4);
        }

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

        public void SetSession(MinigameSession session)
        {
            m_Discipline = session.Discipline.Type;
            m_Minigame = session.Type;
        }

        public virtual void PlaySuccess(Action callback)
        {
            StopAllCoroutines();
            var state = m_Success.GetRandom();

            SetState(state);
            EffectManager.Instance.SpawnMinigameParticle(this, m_Minigame, m_Discipline, state);
            m_Animator.SetTrigger("Play");

            // On success the other animator mirrors the state even when it is an object; on
            // failure only a non-object follows.
            if (m_OtherAnimator != null)
            {
                m_OtherAnimator.SetInteger("State", state);
                m_OtherAnimator.SetTrigger("Play");
            }

            StartCoroutine(OnAnimationFinished());
            this.WaitFor(WaitTime, callback);
        }

        public virtual void PlayFail(Action callback)
        {
            StopAllCoroutines();
            var state = m_Fail.GetRandom();

            SetState(state);
            m_Animator.SetTrigger("Play");

            if (m_OtherAnimator != null && !m_IsObject)
            {
                m_OtherAnimator.SetInteger("State", state);
                m_OtherAnimator.SetTrigger("Play");
            }

            StartCoroutine(OnAnimationFinished());
            this.WaitFor(WaitTime, callback);
        }

        private IEnumerator OnAnimationFinished()
        {
            yield return new WaitForEndOfFrame();
            var info = m_Animator.GetCurrentAnimatorStateInfo(0);
            var time = info.length;
            // Waits 0.05 s past the clip length before clearing.
            yield return new WaitForSeconds(time + 0.05f);
            ClearParticles();
        }

        /// <summary>
        /// With includeTag true only handlers tagged Effect are cleared, while false clears every
        /// EffectHandler below this object. Two-stage handlers are force-stopped instead of
        /// cleaned.
        /// </summary>
        public void ClearParticles(bool includeTag = true)
        {
            var effects = GetComponentsInChildren<EffectHandler>().ToList();

            for (var i = 0; i < effects.Count; i++)
            {
                if (effects[i].tag == "Effect" || !includeTag)
                {
                    var handler = effects[i] as TwoStageParticleHandler;
                    if (handler == null)
                    {
                        effects[i].Clean();
                    }
                    else
                    {
                        handler.ForceStop();
                    }
                }
            }
        }

        /// <summary>
        /// Draws from two states while limiting repeats. With RepeatCount 1, drawing the current
        /// state again removes it from the pool, so the next draw must pick the other. Drawing a
        /// different state refills the pool.
        /// </summary>
        protected class MinigameObjectState
        {
            private const int RepeatCount = 1;
            private List<int> m_States;
            private List<int> m_CurrentStates;

            public MinigameObjectState(int min, int max)
            {
                Counter = 0;
                Current = 0;

                m_States = new List<int> { min, max };
                m_CurrentStates = new List<int> { min, max };
            }

            public int Counter { get; set; }
            public int Current { get; set; }

            /// <summary>
            /// Example with (1, 2): Current starts at 0, and a draw of 2 differs, so the pool is
            /// refilled and Current becomes 2. Drawing 2 again takes Counter to 1, removes 2 and
            /// leaves the pool {1}. With (0, 0) the pool holds 0 twice, so it always returns 0.
            /// </summary>
            public int GetRandom()
            {
                var state = Utilities.GetRandomElement(m_CurrentStates);
                if (state == Current)
                {
                    Counter++;
                    if (Counter >= RepeatCount)
                    {
                        Counter = 0;
                        m_CurrentStates.Remove(state);
                        if (m_CurrentStates.Count == 0)
                        {
                            m_CurrentStates.AddRange(m_States);
                        }
                    }
                }
                else
                {
                    m_CurrentStates.Clear();
                    m_CurrentStates.AddRange(m_States);
                }

                Current = state;
                return Current;
            }
        }
    }
}
