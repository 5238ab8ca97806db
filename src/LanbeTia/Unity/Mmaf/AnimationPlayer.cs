/*
 * Drives an Animator through named triggers, where each trigger shares its name with the state it
 * leads to, and reports when a one-shot animation finishes. Awake caches the controller's
 * parameter list, and every call checks that list before it fires a trigger or snaps to a state.
 * Play enables the Animator, fires the trigger, and waits until that state is current and then for
 * the state's length. It then runs the callback and, for non-looping states, disables the Animator
 * one frame later. StopAnimations is the shared reset path: it disables both components, stops
 * this component's coroutines and clears the playing flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [RequireComponent(typeof(Animator))]
    public class AnimationPlayer : MonoBehaviour {
        //Trigger name
        //"[Type][Dir (None|Instant)]"

        [SerializeField]
        private bool m_DisableOnStart = true;

        public bool IsEmpty { get { return m_Animator.runtimeAnimatorController == null; } }
        public Animator Animator { get { return m_Animator; } }
        /// <summary>
        /// Holds the trigger name while an animation plays and string.Empty otherwise; SnapToStart
        /// and SnapToEnd called without a name use it.
        /// </summary>
        public string CurrentAnim { get; private set; }
        public bool IsPlaying { get; private set; }

        private List<AnimatorControllerParameter> m_Parameters;
        private Animator m_Animator;

        private void Awake() {
            m_Animator = this.GetComponent<Animator>();

            if(IsEmpty) {
                // With no controller the list is empty, so ContainsParameter is always false and
                // every Play goes straight to stopping and calling back.
                m_Parameters = new List<AnimatorControllerParameter>();
            } else {
                m_Parameters = m_Animator.parameters.ToList();
            }

            if(m_DisableOnStart) {
                // Leaves the Animator and this component disabled until the first Play.
                StopAnimations();
            }
        }

        private void OnDisable() {
            StopAnimations();
        }

        /// <summary>
        /// Disabling this component runs OnDisable, which calls StopAnimations; the component is
        /// already disabled by then, so the nested call ends without recursing further.
        /// </summary>
        public void ToggleEnabled(bool state) {
            //Toggle animator and component
            m_Animator.enabled = this.enabled = state;
        }

        //Snapping

        public void SnapToStart(TransitionType type, TransitionDirection direction) {
            // Resolves the trigger name through GetAnimationName before snapping to the state of
            // the same name.
            SnapToStart(GetAnimationName(type, direction));
        }

        /// <summary>
        /// A null name snaps the animation currently playing; with nothing playing the call does
        /// nothing.
        /// </summary>
        public void SnapToStart(string animation = null) {
            SnapTo(animation, 0);
        }

        public void SnapToEnd(TransitionType type, TransitionDirection direction) {
            SnapToEnd(GetAnimationName(type, direction));
        }

        public void SnapToEnd(string animation = null) {
            // Normalized time 1 is the last frame of the state, where 0 is its first.
            SnapTo(animation, 1);
        }

        public void SetUpdateMode(AnimatorUpdateMode mode) {
            m_Animator.updateMode = mode;
        }

        //Play Transition

        public void Play(TransitionType type, TransitionDirection dir, Action callback = null) {
            //Get transition name & play it
            Play(GetAnimationName(type, dir), callback);
        }

        /// <summary>
        /// Both branches end by invoking the callback: an inactive object or an unknown trigger
        /// name stops everything and calls back at once.
        /// </summary>
        public void Play(string name, Action callback = null) {
            if(gameObject.activeInHierarchy && ContainsParameter(name)) {

                IsPlaying = true;
                CurrentAnim = name;

                //Make sure animator is enabled
                ToggleEnabled(IsPlaying);

                //Make sure no other triggers are active
                m_Parameters.ForEach(p => m_Animator.ResetTrigger(p.name));

                //Play transition
                m_Animator.SetTrigger(name);

                // Stops this component's coroutines before the new wait begins, so coroutine-based
                // waits left from an earlier Play do not finish alongside this one.
                StopAllCoroutines();

                //Wait until animation has started
                this.WaitUntil(
                    () => GetCurrentState().IsName(name),
                    () => {

                        // The state info is read only once the named state is current, so its
                        // length is that state's and not the one being left; the condition needs a
                        // state named exactly like the trigger, or the wait never ends.
                        AnimatorStateInfo state = GetCurrentState();

                        //Wait for end of transition
                        this.WaitFor(state.length, () => {
                            IsPlaying = false;
                            CurrentAnim = string.Empty;

                            // The callback runs after the flags are cleared, so it may start
                            // another Play.
                            callback.AttemptInvoke();

                            //If not looping, and still active - disable animator on next frame - allowing for Update to be fired a final time
                            if(isActiveAndEnabled && !state.loop) {
                                // IsPlaying is read when the frame has passed, so if another Play
                                // began inside the callback the Animator stays enabled.
                                this.WaitForFrame(() => ToggleEnabled(IsPlaying));
                            }
                        });
                    }
                );

            } else {
                // Runs when the object is inactive in the hierarchy or the name is not a parameter
                // of the controller.
                StopAnimations();
                callback.AttemptInvoke();
            }
        }

        public void StopAnimations() {
            //Turn off animator
            ToggleEnabled(false);

            //Stop running coroutines
            StopAllCoroutines();

            //Make sure we're flagged are off
            IsPlaying = false;
            CurrentAnim = string.Empty;
        }

        private string GetAnimationName(TransitionType type, TransitionDirection dir) {
            // For a type X and a direction Y the first name is "XY"; with direction None it
            // becomes "XInstant".
            string name = type.ToString() + dir.ToString();

            //If direction is none, append instant
            if(dir == TransitionDirection.None) {
                name = type.ToString() + "Instant";
            }

            //If not found check just for type name - might be shared by directions?
            if(!ContainsParameter(name)) {
                // The bare type name is returned without checking it, so if that is missing too
                // Play simply stops and calls back.
                name = type.ToString();
            }

            return name;
        }

        private void SnapTo(string animation, float time) {
            // A null name with nothing playing does nothing; a null name while playing falls back
            // to CurrentAnim.
            if(animation != null || IsPlaying) {
                animation = animation ?? CurrentAnim;

                if(ContainsParameter(animation)) {
                    // The parameter check stands in for a state check, since Play here targets a
                    // state on layer 0 named like the trigger.
                    m_Animator.Play(animation, 0, time);

                    // Evaluates the pose at once, because StopAnimations disables the Animator
                    // straight after and it would otherwise never apply the jump.
                    m_Animator.Update(0);

                    // Clears a trigger left pending by an earlier Play, so the state does not
                    // change when the Animator is enabled again.
                    m_Animator.ResetTrigger(animation);
                    StopAnimations();
                }
            }
        }

        private AnimatorStateInfo GetCurrentState() {
            return m_Animator.GetCurrentAnimatorStateInfo(0);
        }

        private bool ContainsParameter(string name) {
            // Matches exact names against the list captured in Awake; a controller assigned later
            // is not seen.
            return m_Parameters.Exists(p => p.name == name);
        }
    }
}
