/*
 * Animates one fighter in the cage by setting Animator parameters and triggers, choosing an avatar
 * and body rotation for the current cage position, and stopping particle effects between actions.
 * Each action method sets a Type and Success pair under a trigger such as Intro, Move, Misc or KO,
 * then often starts a coroutine that reads the playing clip's length and fires the caller's
 * callback when it ends. ChangeState records most parameter values in m_AnimState, and m_Current
 * holds the chosen avatar, so SetAnimator can replay both onto a newly assigned controller.
 * PerformIntro and PerformMove switch to the controller stored by SetLoadedOverride before they
 * animate. Equipment loading refreshes the animator and avatar references before any of this runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatFighterController : FighterController
    {
        /// <summary>
        /// One-shot hooks run by PerformMove when a non-generic move starts, then cleared, so each
        /// assignment fires for at most one move.
        /// </summary>
        public System.Action EffectCallback;
        public System.Action TimerCallback;

        /// <summary>
        /// Avatar most recently chosen through SetAvatar, even when it was not yet applied;
        /// RevertAnimstate puts it back on the Animator after a controller swap.
        /// </summary>
        private Avatar m_Current;
        /// <summary>
        /// Local Euler rotation captured in Awake; standing positions rotate back to it, while
        /// ground positions use a fixed 90 degree turn about Y.
        /// </summary>
        private Vector3 m_StartRotation;

        protected override AnimatorType ForcedAnimator
        {
            get
            {
                return AnimatorType.None;
            }
        }

        public CagePosition Position { get; set; }
        public BodyType BodySize { get; private set; }
        public Avatar MyAvatar { get; private set; }
        /// <summary>
        /// Assigned from outside; used for moves flagged to scale and for positions ordered after
        /// Standing, while MyAvatar covers standing and reset poses.
        /// </summary>
        public Avatar AverageAvatar { get; set; }

        private GameObject m_Stool;
        /// <summary>
        /// Starts as a no-op; OnTransitionDone runs it once and then nulls it.
        /// </summary>
        private System.Action m_Callback = () => { };
        /// <summary>
        /// Last value written for each parameter through ChangeState with modify left true;
        /// triggers and calls passing false are not kept, so they are not replayed.
        /// </summary>
        private Dictionary<string, object> m_AnimState;
        /// <summary>
        /// Controller stored by SetLoadedOverride and applied by AssignLoadedAnimator at the start
        /// of PerformIntro and PerformMove.
        /// </summary>
        private AnimatorOverrideController m_LoadedController;

        protected override void Awake()
        {
            base.Awake();
            m_AnimState = new Dictionary<string, object>();
            // Captured before equipment loads, so later RotateFighter(m_StartRotation) calls
            // return to the rotation the object had at startup.
            m_StartRotation = transform.localRotation.eulerAngles;
            m_Stool = transform.FindGameObject("Stool");
            if (m_Stool != null)
            {
                m_Stool.SetActive(false);
            }
        }

        protected override void LoadEquipment(CustomiseState equipment, System.Action callback)
        {
            // Work runs only after the base class finishes loading, because the Animator and its
            // avatar come from the loaded equipment.
            base.LoadEquipment(equipment, () =>
            {
                this.BodySize = equipment.Body;
                ReassignFighter();
                RotateFighter(m_StartRotation);
                callback.AttemptInvoke();
            });
        }

        /// <summary>
        /// Takes MyAvatar and m_Current from whatever avatar the child Animator holds now, so
        /// calling it after a model change makes that avatar the fighter's own.
        /// </summary>
        public void ReassignFighter()
        {
            if (m_Animator == null)
            {
                m_Animator = GetComponentInChildren<Animator>();
            }

            MyAvatar = m_Animator.avatar;
            m_Current = MyAvatar;
            FindAttachmentPoints();
        }

        /// <summary>
        /// Returns to the idle trigger with Type, Success and IdlePos all zero; unlike ResetFighter
        /// it ignores Position and always uses the own avatar.
        /// </summary>
        public override void ResetAnimation()
        {
            ClearParticles();
            SetAvatar(MyAvatar);

            ChangeState("Transition", false);
            ChangeState("Type", 0);
            ChangeState("Idle", null, false);
            ChangeState("IdlePos", 0);
            ChangeState("Success", 0);
        }

        /// <summary>
        /// With andChange false the Animator is left as is and the avatar is only stored in
        /// m_Current; it reaches the Animator when a later controller change runs RevertAnimstate.
        /// Unity's overloaded == makes this null when the object is destroyed, so calls arriving
        /// after destruction do nothing.
        /// </summary>
        private void SetAvatar(Avatar avatar, bool andChange = true)
        {
            if (this != null)
            {
                if (andChange)
                {
                    if (avatar != null)
                    {
                        if (m_Animator != null)
                        {
                            m_Animator.avatar = avatar;
                        }
                    }
                    else
                    {
                        Debug.LogError("Avatar was null");
                    }
                }

                m_Current = avatar;
            }
        }

        public void PerformIntro(Skill skill, int success, System.Action callback)
        {
            // The controller swap comes first, so RevertAnimstate applies the avatar stored before
            // this call; the avatar picked below is only recorded.
            AssignLoadedAnimator();
            EffectManager.Instance.StopSubmission();

            var avatar = skill.MoveInfo.ShouldScale ? AverageAvatar : MyAvatar;
            SetAvatar(avatar, false);
            
            // Positions not listed keep their current rotation; the ground group turns the fighter
            // 90 degrees about Y.
            switch (skill.Move.Position)
            {
                case CagePosition.Standing:
                    RotateFighter(m_StartRotation);
                    break;
                case CagePosition.DropDown:
                case CagePosition.Takedown:
                case CagePosition.Modifier1:
                case CagePosition.Modifier2:
                case CagePosition.Modifier3:
                case CagePosition.ModifierF:
                case CagePosition.Modifier5:
                case CagePosition.Modifier6:
                case CagePosition.Modifier4:
                case CagePosition.Ground:
                    RotateFighter(0f, 90f, 0f);
                    break;
            }

            // false stops every effect handler, not just the ones tagged Effect.
            ClearParticles(false);

            if (m_Animator != null)
            {
                // Clearing a pending Idle trigger keeps it from firing after the Intro trigger and
                // pulling the animator back to idle.
                m_Animator.ResetTrigger("Idle");
            }

            ChangeState("Intro", true);
            ChangeState("Success", success);
            ChangeState("Type", 0);
            ChangeState("Transition", false);
            ChangeState("Move", null, false);
            
            // extraTime 0 fires as soon as the clip length has passed; Intro is then set back to
            // false so later actions do not restart it.
            StartCoroutine(OnAnimationFinished(() =>
            {
                ClearParticles();
                ChangeState("Intro", false);
                callback.AttemptInvoke();
            }, false, 0f));
        }


        public void PerformMove(Skill skill, int success, Skill generic)
        {
            EffectManager.Instance.StopSubmission();

            AssignLoadedAnimator();

            // A non-null generic skill replaces the whole move path: no avatar recording,
            // rotation, particle clearing or one-shot hooks run here.
            if (generic != null)
            {
                Generic(generic);
                return;
            }

            var avatar = skill.MoveInfo.ShouldScale ? AverageAvatar : MyAvatar;
            SetAvatar(avatar, false);
            
            switch (skill.Move.Position)
            {
                case CagePosition.Standing:
                    RotateFighter(m_StartRotation);
                    break;
                case CagePosition.DropDown:
                case CagePosition.Takedown:
                case CagePosition.Modifier1:
                case CagePosition.Modifier2:
                case CagePosition.Modifier3:
                case CagePosition.ModifierF:
                case CagePosition.Modifier5:
                case CagePosition.Modifier6:
                case CagePosition.Modifier4:
                case CagePosition.Ground:
                    RotateFighter(0f, 90f, 0f);
                    break;
            }

            ClearParticles(false);

            if (m_Animator != null)
            {
                m_Animator.ResetTrigger("Idle");
            }

            ChangeState("Intro", false);
            ChangeState("Success", success);
            ChangeState("Type", 0);
            ChangeState("Transition", false);
            ChangeState("Move", null, false);
            
            // Each hook is cleared right after it runs, so a second PerformMove without new
            // assignments invokes nothing.
            EffectCallback.AttemptInvoke();
            EffectCallback = null;

            TimerCallback.AttemptInvoke();
            TimerCallback = null;

            // Only particles are cleared when the move clip ends; this method takes no completion
            // callback.
            StartCoroutine(OnAnimationFinished(() =>
            {
                ClearParticles();
            }, false, 0f));
        }

        public void ClearParticles(bool includeTag = true)
        {
            if (this != null)
            {
                // includeTag true stops only handlers tagged Effect; false stops every
                // EffectHandler under this object. TwoStageParticleHandler gets ForceStop instead
                // of Stop.
                var effects = GetComponentsInChildren<EffectHandler>().ToList();
                for (int i = 0; i < effects.Count; i++)
                {
                    if (effects != null)
                    {
                        if (effects[i].tag == "Effect" || !includeTag)
                        {
                            var handler = effects[i] as TwoStageParticleHandler;
                            if (handler == null)
                            {
                                effects[i].Stop();
                            }
                            else
                            {
                                handler.ForceStop();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the avatar at once, unlike PerformMove, and signals the move with Type 1 and
        /// Success 0. Positions ordered at or before Standing use MyAvatar, later ones
        /// AverageAvatar.
        /// </summary>
        private void Generic(Skill offense)
        {
            if (offense != null)
            {
                var avatar = offense.Move.Position <= CagePosition.Standing ? MyAvatar : AverageAvatar;
                SetAvatar(avatar);

                switch (offense.Move.Position)
                {
                    case CagePosition.None:
                    case CagePosition.Standing:
                        RotateFighter(m_StartRotation);
                        break;
                    case CagePosition.DropDown:
                    case CagePosition.Takedown:
                    case CagePosition.Modifier1:
                    case CagePosition.Modifier2:
                    case CagePosition.Modifier3:
                    case CagePosition.ModifierF:
                    case CagePosition.Modifier5:
                    case CagePosition.Modifier6:
                    case CagePosition.Modifier4:
                    case CagePosition.Ground:
                        RotateFighter(0f, 90f, 0f);
                        break;
                }

                ChangeState("Success", 0);
                ChangeState("Type", 1);
                ChangeState("Transition", false);
                ChangeState("Move", null, false);
            }
        }

        public void SetLoadedOverride(AnimatorOverrideController controller)
        {
            m_LoadedController = controller;
        }

        /// <summary>
        /// When the Animator is missing, ReassignFighter finds it first, which also resets MyAvatar
        /// and m_Current. The controller is replaced only if it differs, and after a swap the
        /// recorded avatar and parameters are replayed so the new controller resumes in the same
        /// logical state.
        /// </summary>
        public void SetAnimator(RuntimeAnimatorController controller)
        {
            if (m_Animator == null)
            {
                ReassignFighter();
            }

            if (m_Animator.runtimeAnimatorController != controller)
            {
                if (m_Animator != null && controller != null)
                {
                    m_Animator.runtimeAnimatorController = controller;
                    RevertAnimstate();
                }
                else
                {
                    Debug.LogError("Animator null? " + (m_Animator == null) + " controller null? " + (controller == null));
                }
            }
        }

        private void AssignLoadedAnimator()
        {
            SetAnimator(m_LoadedController);
        }

        private void RevertAnimstate()
        {
            // Avatar is restored before parameters so the replayed transitions animate on the
            // right skeleton.
            SetAvatar(m_Current);

            foreach (var key in m_AnimState.Keys)
            {
                // modify false keeps the loop from writing into m_AnimState while it is being
                // enumerated.
                ChangeState(key, m_AnimState[key], false);
            }
        }

        /// <summary>
        /// Fires the Misc trigger with the given Type. Types 5 through 10 also turn the fighter 180
        /// degrees about Y; for example Misc(7) turns, while Misc(4) from MoveToStart and 11 to 14
        /// from TrainingResult keep the current rotation.
        /// </summary>
        public void Misc(int type)
        {
            ClearParticles();
            SetAvatar(MyAvatar);

            if (m_Animator != null)
            {
                m_Animator.ResetTrigger("Idle");
            }

            ChangeState("Misc", null, false);
            ChangeState("Transition", false);
            ChangeState("Type", type);

            if (type >= 5 && type < 11)
            {
                RotateFighter(0f, 180f, 0f);
            }
        }

        /// <summary>
        /// Success 1 marks a transition and Success 2 in Sweep marks a sweep; both apply
        /// AverageAvatar immediately and face the ground rotation.
        /// </summary>
        public void Transition(int type, System.Action callback)
        {
            EffectManager.Instance.StopSubmission();
            SetAvatar(AverageAvatar);
            RotateFighter(0f, 90f, 0f);
            ChangeState("Transition", true);
            ChangeState("Id", 0);
            ChangeState("Success", 1);
            ChangeState("Type", type);

            // Callback fires at 95 percent of the clip, so a 2 second clip calls back after 1.9
            // seconds, just before it ends.
            StartCoroutine(OnAnimationPartlyFinished(callback, .95f));
        }

        public void Sweep(int type, System.Action callback = null)
        {
            EffectManager.Instance.StopSubmission();
            SetAvatar(AverageAvatar);
            RotateFighter(0f, 90f, 0f);
            ChangeState("Transition", true);
            ChangeState("Id", 0);
            ChangeState("Success", 2);
            ChangeState("Type", type);

            // Without a callback nothing is scheduled and the sweep simply plays.
            if (callback != null)
            {
                StartCoroutine(OnAnimationPartlyFinished(callback, .95f));
            }
        }
        
        public void CageIdleMisc()
        {
            ClearParticles();
            // Stopping all coroutines cancels any pending OnAnimationFinished or similar wait, so
            // those callbacks never run.
            StopAllCoroutines();

            SetAvatar(MyAvatar);

            // Passing modify false keeps these values out of m_AnimState, so a later controller
            // swap does not replay this idle.
            ChangeState("Idle", null, false);
            ChangeState("IdlePos", 0, false);
            ChangeState("Type", Utilities.GetRandom(1, 5));
            ChangeState("Success", 0, false);
            ChangeState("Transition", false, false);
        }

        /// <summary>
        /// Stores the position and uses its integer value as IdlePos; the stool is hidden on every
        /// reset. None and Standing return to the start rotation, the ground group turns 90
        /// degrees.
        /// </summary>
        public void ResetFighter(CagePosition position)
        {
            ClearParticles();
            Position = position;
            var idePos = (int)Position;
            
            var avatar = idePos <= (int)CagePosition.Standing ? MyAvatar : AverageAvatar;
            SetAvatar(avatar);
            
            ChangeState("Transition", false);
            ChangeState("Type", 0);
            ChangeState("Idle", null, false);
            ChangeState("IdlePos", idePos);
            ChangeState("Success", 0);

            if (m_Stool != null)
            {
                m_Stool.SetActive(false);
            }

            switch (Position)
            {
                case CagePosition.None:
                    RotateFighter(m_StartRotation);
                    break;
                case CagePosition.Standing:
                    RotateFighter(m_StartRotation);
                    break;
                case CagePosition.DropDown:
                case CagePosition.Takedown:
                case CagePosition.Modifier1:
                case CagePosition.Modifier2:
                case CagePosition.Modifier3:
                case CagePosition.ModifierF:
                case CagePosition.Modifier5:
                case CagePosition.Modifier6:
                case CagePosition.Modifier4:
                case CagePosition.Ground:
                    RotateFighter(0f, 90f, 0f);
                    break;
            }
        }

        /// <summary>
        /// Plays the named state directly on layer 0 at normalized time startPoint instead of going
        /// through parameters; isSucess selects the S1 or R1 variant.
        /// </summary>
        public void StandingIdle(bool isSucess, float startPoint)
        {
            ClearParticles();
            Position = CagePosition.Standing;
            var idePos = (int)Position;
            
            var avatar = idePos <= (int)CagePosition.Standing ? MyAvatar : AverageAvatar;
            SetAvatar(avatar);
            RotateFighter(m_StartRotation);

            // For example isSucess false plays "Standing Idle R1".
            var state = isSucess ? "S1" : "R1";
            m_Animator.Play("Standing Idle " + state, 0, startPoint);
        }

        /// <summary>
        /// None is not in the switch, so it keeps the current rotation.
        /// </summary>
        public void PositionableIdle(CagePosition position, float startPoint, string modifier)
        {
            ClearParticles();
            Position = position;
            var idePos = (int)Position;

            var avatar = idePos <= (int)CagePosition.Standing ? MyAvatar : AverageAvatar;
            SetAvatar(avatar);

            switch (Position)
            {
                case CagePosition.Standing:
                    RotateFighter(m_StartRotation);
                    break;
                case CagePosition.DropDown:
                case CagePosition.Takedown:
                case CagePosition.Modifier1:
                case CagePosition.Modifier2:
                case CagePosition.Modifier3:
                case CagePosition.ModifierF:
                case CagePosition.Modifier5:
                case CagePosition.Modifier6:
                case CagePosition.Modifier4:
                case CagePosition.Ground:
                    RotateFighter(0f, 90f, 0f);
                    break;
            }
            // The enum's name is joined with modifier to build the state name; Ground with "X"
            // would play "GroundX".
            var state = Position + modifier;
            m_Animator.Play(state, 0, startPoint);
        }

        /// <summary>
        /// Only writes IdlePos, leaving Position, avatar and rotation unchanged.
        /// </summary>
        public void AssignPositionHack(CagePosition position)
        {
            var idePos = (int)position;
            ChangeState("IdlePos", idePos);
        }

        public void MoveToWinPosition()
        {
            ClearParticles();
        }

        /// <summary>
        /// Intended to run as a coroutine; with delay it waits 2.5 seconds before Misc(4).
        /// </summary>
        public IEnumerator MoveToStart(bool delay)
        {
            ClearParticles();
            if (delay)
            {
                yield return new WaitForSeconds(2.5f);
            }
            Misc(4);
        }

        /// <summary>
        /// Maps outcome to Misc types: player win 11, opponent win 12, player loss 13, opponent
        /// loss 14.
        /// </summary>
        public void TrainingResult(bool won, bool isPlayer)
        {
            ClearParticles();
            if(won)
            {
                Misc(isPlayer ? 11 : 12);
            }
            else
            {
                Misc(isPlayer ? 13 : 14);
            }
        }

        public void MoveToCenter(System.Action callback, int value, bool success)
        {
            ClearParticles();
            SetAvatar(MyAvatar);

            if (m_Animator != null)
            {
                m_Animator.ResetTrigger("Idle");
            }

            ChangeState("Misc", null, false);
            ChangeState("Transition", false);
            ChangeState("Type", value);
            // Success is 1 for success and 2 otherwise, never 0.
            ChangeState("Success", success ? 1 : 2);
            RotateFighter(m_StartRotation);
            StartCoroutine(OnAnimationFinished(callback, false, Friction));
        }

        public void MoveToIdle(int value)
        {
            ClearParticles();
            StopAllCoroutines();
            Misc(value);
        }

        /// <summary>
        /// Standing loser's Type comes from the hit part: Head 6, Torso 7, Leg 8; any other part
        /// logs and leaves Type unchanged. Standing winner uses 11; off the feet, winner 9 and
        /// loser 10 with the ground rotation.
        /// </summary>
        public void TKO(bool won, BodyPart target, CagePosition pos, System.Action callback)
        {
            ClearParticles();
            SetAvatar(MyAvatar);

            ChangeState("KO", null, false);
            if (pos == CagePosition.Standing)
            {
                RotateFighter(m_StartRotation);
                if (!won)
                {
                    if (target == BodyPart.Head)
                    {
                        ChangeState("Type", 6);
                    }
                    else if (target == BodyPart.Torso)
                    {
                        ChangeState("Type", 7);
                    }
                    else if (target == BodyPart.Leg)
                    {
                        ChangeState("Type", 8);
                    }
                    else
                    {
                        Debug.Log("Passed None!");
                    }
                }
                else
                {
                    ChangeState("Type", 11);
                }
            }
            else
            {
                RotateFighter(0f, 90f, 0f);
                ChangeState("Type", won ? 9 : 10);
            }
            StartCoroutine(OnAnimationFinished(callback, false, Friction));
        }

        public void KOBegin()
        {
            ClearParticles();
            RotateFighter(m_StartRotation);
            SetAvatar(MyAvatar);
            ChangeState("KO", null, false);
            ChangeState("Type", 1);
        }

        public void KOIntro(bool attacking, int rand)
        {
            ClearParticles();
            RotateFighter(m_StartRotation);
            SetAvatar(MyAvatar);
            ChangeState("KO", null, false);
            ChangeState("Success", rand);
            ChangeState("Type", attacking ? 2 : 3);
        }

        /// <summary>
        /// With allow, Type is 12 or 13 on success and 4 or 5 on failure, offence first. Without
        /// allow, the defender plays Type 14 while the offender resets to its position and gets its
        /// callback at once, without waiting for a clip.
        /// </summary>
        public void KOOver(bool success, bool isOffence, bool allow, int rand, System.Action callback)
        {
            ClearParticles();
            SetAvatar(MyAvatar);
            if (allow)
            {
                ChangeState("KO", null, false);

                if (success)
                {
                    ChangeState("Type", isOffence ? 12 : 13);
                }
                else
                {
                    ChangeState("Type", isOffence ? 4 : 5);
                }

                ChangeState("Success", rand);

                StartCoroutine(OnAnimationFinished(callback, false, Friction));
            }
            else
            {
                if (!isOffence)
                {
                    ChangeState("KO", null, false);
                    ChangeState("Type", 14);
                    StartCoroutine(OnAnimationFinished(callback, false, Friction));
                }
                else
                {
                    ResetFighter(Position);
                    callback.AttemptInvoke();
                }                    
            }
        }

        public void Submission(int won, System.Action callback)
        {
            ClearParticles();
            SetAvatar(MyAvatar);

            // Rotation follows the stored Position, not a position passed in.
            if (Position == CagePosition.Standing)
            {
                RotateFighter(m_StartRotation);
            }
            else
            {
                RotateFighter(0f, 90f, 0f);
            }

            ChangeState("KO", null, false);
            ChangeState("Type", 15);
            // won is written straight into Success, so the controller reads its integer meaning.
            ChangeState("Success", won);

            StartCoroutine(OnAnimationFinished(callback, false, Friction));
        }

        /// <summary>
        /// Calls impact 0.4 seconds before the clip ends and m_Callback at its end; a 1.2 second
        /// clip gives impact at 0.8 and the callback at 1.2 seconds.
        /// </summary>
        IEnumerator OnTransitionDone(System.Action impact)
        {
            yield return new WaitForEndOfFrame();
            var info = m_Animator.GetCurrentAnimatorStateInfo(0);
            var time = info.length;
            var impactTime = time - 0.4f;
            yield return new WaitForSeconds(impactTime);
            impact.AttemptInvoke();
            yield return new WaitForSeconds(0.4f);
            if (m_Callback != null)
            {
                m_Callback();
                m_Callback = null;
            }
        }

        IEnumerator OnAnimationFinished(System.Action callback, bool printLog = false, float extraTime = 0.1f)
        {
            // Two end-of-frame waits give the Animator time to act on the newly set parameters, so
            // the state info read next belongs to the triggered clip rather than the previous one.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            var info = m_Animator.GetCurrentAnimatorStateInfo(0);
            var time = info.length;
            // With the default extraTime of 0.1, a 1.5 second clip calls back after 1.6 seconds.
            yield return new WaitForSeconds(time + extraTime);
            if (printLog)
            {
                Debug.Log("AnimFinished");
            }
            callback.AttemptInvoke();
        }

        IEnumerator OnAnimationPartlyFinished(System.Action callback, float multiplier)
        {
            yield return new WaitForEndOfFrame();
            var info = m_Animator.GetCurrentAnimatorStateInfo(0);
            var time = info.length;
            yield return new WaitForSeconds(time * multiplier);
            callback.AttemptInvoke();
        }

        IEnumerator OnAnimationLooped(int amount, System.Action callback)
        {
            yield return new WaitForEndOfFrame();
            var info = m_Animator.GetCurrentAnimatorStateInfo(0);
            // Waits amount full clip lengths plus Friction; 3 loops of a 0.8 second clip wait 2.4
            // seconds plus Friction.
            var time = info.length * amount;
            yield return new WaitForSeconds(time + Friction);
            callback.AttemptInvoke();
        }

        /// <summary>
        /// Finds the length of the named state on layer 0, checking both the current and the next
        /// state so a clip still blending in is found. It polls for up to 30 more frames, falls
        /// back to 2 seconds if the state never appears, optionally raises the result to at least 1
        /// second, then multiplies. For example a 0.6 second clip with clamp and multiplier 0.5
        /// gives 0.5.
        /// </summary>
        public IEnumerator GetLengthOfClip(Action<float> callback, string state, float multiplier = 1, bool clamp = true)
        {
            yield return new WaitForEndOfFrame();
            var breakout = 0;
            var info = m_Animator.GetCurrentAnimatorStateInfo(0);
            var next = m_Animator.GetNextAnimatorStateInfo(0);
            // -1 marks the length as not yet found.
            var length = -1f;

            if (info.IsName(state))
            {
                length = info.length;
            }
            else if (next.IsName(state))
            {
                length = next.length;
            }

            while (length == -1f && breakout < 30)
            {
                yield return new WaitForEndOfFrame();
                info = m_Animator.GetCurrentAnimatorStateInfo(0);
                next = m_Animator.GetNextAnimatorStateInfo(0);

                if (info.IsName(state))
                {
                    length = info.length;
                }
                else if (next.IsName(state))
                {
                    length = next.length;
                }
                breakout++;
            }

            if (length == -1f)
            {
                length = 2f;
            }

            if (clamp)
            {
                length = Mathf.Max(length, 1f);
            }

            callback.AttemptInvoke(length * multiplier);
        }

        /// <summary>
        /// Both overloads skip the rotation once the object is destroyed, since Unity then reports
        /// this as null.
        /// </summary>
        private void RotateFighter(float x, float y, float z)
        {
            if (this != null)
            {
                RotateFighter(new Vector3(x, y, z));
            }
        }

        private void RotateFighter(Vector3 angles)
        {
            if (this != null)
            {
                transform.localRotation = Quaternion.Euler(angles);
            }
        }

        /// <summary>
        /// The value's runtime type picks the Animator setter: int, float and bool set parameters,
        /// and anything else, including null, fires key as a trigger. With modify true the value is
        /// also stored in m_AnimState for RevertAnimstate. The Animator is looked up lazily, so
        /// calls made before ReassignFighter still reach it.
        /// </summary>
        private void ChangeState(string key, object value, bool modify = true)
        {
            if (m_Animator == null)
            {
                m_Animator = GetComponentInChildren<Animator>();
            }

            if (m_Animator != null)
            {
                if (value is int)
                {
                    m_Animator.SetInteger(key, (int)value);
                }
                else if (value is float)
                {
                    m_Animator.SetFloat(key, (float)value);
                }
                else if (value is bool)
                {
                    m_Animator.SetBool(key, (bool)value);
                }
                else
                {
                    m_Animator.SetTrigger(key);
                }

                if (modify)
                {
                    if (!m_AnimState.ContainsKey(key))
                    {
                        m_AnimState.Add(key, value);
                    }
                    else
                    {
                        m_AnimState[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false while layer is transitioning or no controller is assigned, so a match
        /// means the state is fully active.
        /// </summary>
        public bool IsInState(string value, int layer = 0)
        {
            if (m_Animator != null && m_Animator.runtimeAnimatorController != null && !m_Animator.IsInTransition(layer))
            {
                return m_Animator.GetCurrentAnimatorStateInfo(layer).IsName(value);
            }
            return false;
        }

        /// <summary>
        /// Reports every equipment state as different.
        /// </summary>
        public override bool IsSameEquipment(CustomiseState state)
        {
            return false;
        }
    }
}
