/*
 * Reward-screen fighter that keeps picking random animation states from a winner or loser range,
 * waiting for each clip to end plus half a second before picking again. m_Cycle is a generation
 * number: each Loop remembers it and only continues if no later SetWinner or load has bumped it.
 * Once the animator controller appears, Update starts a fresh cycle, but only for a fighter
 * already marked as the winner.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class RewardController : FighterController {
        private bool m_Loaded;
        private bool m_IsWinner;
        private bool m_WinSet;
        private int m_Cycle;

        protected override AnimatorType ForcedAnimator {
            get { return AnimatorType.Rewards; }
        }

        protected override void Awake() {
            base.Awake();

            m_WinSet = false;
        }

        protected override void Update() {
            base.Update();

            if (!m_Loaded && m_Animator != null && m_Animator.runtimeAnimatorController != null) {
                m_Loaded = true;
                if (m_IsWinner && m_WinSet) {
                    m_Cycle++;
                    Loop();
                }
            }
        }

        private void ApplyState() {
            // Winners draw between 1 and 4 and losers between 4 and 6, with the bounds handled as
            // Utilities.GetRandom defines them.
            int min = m_IsWinner ? 1 : 4;
            int max = m_IsWinner ? 4 : 6;
            SetState(Utilities.GetRandom(min, max));
        }

        private void Loop() {
            ApplyState();
            // Captured now so the delayed continuation can tell whether a newer cycle has started.
            int cycle = m_Cycle;

            StartCoroutine(
                OnAnimationFinished(
                    () => this.WaitFor(
                        0.5f,
                        () => {
                            if (cycle == m_Cycle) {
                                Loop();
                            }
                        }
                        ),
                    Threshold
                    )
                );
        }

        public void SetWinner(bool state) {
            m_IsWinner = state;
            m_WinSet = true;

            // Starts a new Loop cycle; any earlier cycle ends after its current clip.
            m_Cycle++;
            Loop();
        }

        private IEnumerator OnAnimationFinished(Action callback, float modifier = 1) {
            if (m_Animator != null) {
                // State info is read only after the end of the frame; the wait is the clip length
                // times modifier, so with modifier 1 a 2-second clip plus the 0.5-second pause
                // gives 2.5 seconds between picks. Without an animator the callback never runs and
                // the loop stops.
                yield return new WaitForEndOfFrame();

                var info = m_Animator.GetCurrentAnimatorStateInfo(0);
                var time = info.length * modifier;

                yield return new WaitForSeconds(time);

                callback.AttemptInvoke();
            }
        }

        private IEnumerator OnAnimationLooped(int amount, Action callback) {
            if (m_Animator != null) {
                yield return new WaitForEndOfFrame();

                var info = m_Animator.GetCurrentAnimatorStateInfo(0);
                // Waits the clip length times amount plus Friction: three loops of a 2-second clip
                // wait 6 seconds plus Friction.
                var time = info.length * amount;

                yield return new WaitForSeconds(time + Friction);

                callback.AttemptInvoke();
            }
        }
    }
}
