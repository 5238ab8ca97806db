/*
 * Drives one fighter's combat animations by writing Animator parameters and timing callbacks from
 * the length of the current animation state. Many public entry points stop the idle loop first.
 * They then pick an avatar and a facing from the cage position and set parameters such as
 * "Transition", "Type" and "Success" through ChangeState. ChangeState records each value written
 * with modify left true in m_AnimState. A move loads an override controller by name; when it
 * arrives, RevertAnimstate replays the recorded values and applies the avatar held in m_Current.
 * Completion callbacks run from coroutines on this component, so any later call that runs
 * StopAllCoroutines cancels whatever is still waiting, including the random idle loop started at
 * position 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CombatFighterController : FighterController
{
    /// <summary>
    /// Set from outside before PerformMove. It fires once when the loaded move controller has been
    /// applied, then it is cleared so it cannot fire again for a later move.
    /// </summary>
    public System.Action EffectCallback;

    /// <summary>
    /// Completion callback for Transition. OnTransitionDone runs it after the full transition
    /// length and then nulls it.
    /// </summary>
    private System.Action m_Callback = () => { };
    /// <summary>
    /// Avatar chosen for the fighter. It can differ from the Animator's avatar until SetAvatar
    /// applies it, which RevertAnimstate does after a controller swap.
    /// </summary>
    private Avatar m_Current;
    private Vector3 m_StartRotation;
    private GameObject m_Stool;

    /// <summary>
    /// Last value written for each parameter with modify true. RevertAnimstate replays these so
    /// that a newly assigned controller receives the same parameters.
    /// </summary>
    private Dictionary<string, object> m_AnimState;
    /// <summary>
    /// Stool offset keyed by BodySize.Id. Misc indexes this directly, so BodySize must hold one of
    /// these three ids before a stool type is played.
    /// </summary>
    private static readonly Dictionary<string, Vector3> m_StoolPos = new Dictionary<string, Vector3>()
    {
        {"bd1", Vector3.zero},
        {"bd2", new Vector3(0f, -2.5f, 5f) },
        {"bd3", new Vector3(0f, 1f, -13.5f) }
    };

    protected override AnimatorType ForcedAnimator
    {
        get
        {
            return AnimatorType.Combat;
        }
    }

    private int m_Loops = 0;
    private bool m_Looping;

    public CagePosition Position { get; set; }
    public BodyType BodySize { get; private set; }
    public Avatar MyAvatar { get; private set; }

    public Avatar AverageAvatar { get; set; }

    // Called to set up fighter
    protected override void Awake()
    {
        base.Awake();
        m_AnimState = new Dictionary<string, object>();
        // Captured once so that later resets can restore the authored facing after 90° or 180°
        // turns.
        m_StartRotation = transform.localRotation.eulerAngles;
        m_Stool = transform.FindGameObject("Stool");
        if (m_Stool != null)
        {
            m_Stool.SetActive(false);
        }
    }

    public override void SetEquipment(CustomiseState equipment, System.Action callback = null)
    {
        // The wrapped body runs only after the base finishes. That way BodySize, the Animator
        // lookup and the avatar all reflect the new equipment before the caller's callback runs.
        base.SetEquipment(equipment, () =>
        {
            BodySize = equipment.Body;
            ReassignFighter();
            RotateFighter(m_StartRotation);
            callback.AttemptInvoke();
        });
    }

    public void ReassignFighter()
    {
        if (m_Animator == null)
        {
            m_Animator = GetComponentInChildren<Animator>();
        }
        MyAvatar = m_Animator.avatar;
        // m_Current is reset to the fighter's own avatar so that a later RevertAnimstate does not
        // reapply a previously chosen one.
        m_Current = MyAvatar;
        FindAttachmentPoints();
    }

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
    /// With andChange false, only m_Current is recorded and the Animator keeps its avatar. A null
    /// avatar with andChange true is logged and not applied, but it is still stored in m_Current.
    /// </summary>
    private void SetAvatar(Avatar avatar, bool andChange = true)
    {
        if (andChange)
        {
            if (avatar != null)
            {
                m_Animator.avatar = avatar;
            }
            else
            {
                Debug.LogError("Avatar was null");
            }
        }

        m_Current = avatar;
    }

    /// <summary>
    /// Perform a specified move on the fighter
    /// </summary>
    /// <param name="success">0 = no data</param>
    public void PerformMove(int id, int success)
    {
        PrefabSingleton<EffectManager>.Instance.StopSubmission();
        StopIdleLoop();
        Skill move = Singleton<Data>.Instance.Skills.GetSkill("m" + id);
        // The cage position as an int: 1 restores the start facing, 2 through 11 turn the fighter
        // 90°, and any other value keeps the current rotation.
        int posRequired = (int)move.Move.Position;
        // Passing false defers the avatar change. RevertAnimstate applies it once the move's
        // controller is in place.
        SetAvatar((move.MoveInfo.ShouldScale) ? AverageAvatar : MyAvatar, false);
        if (posRequired == 1)
        {
            RotateFighter(m_StartRotation);
        }
        else if (posRequired >= 2 && posRequired <= 11)
        {
            RotateFighter(0f, 90f, 0f);
        }

        // When the loaded controller differs from this move, every particle handler is stopped,
        // not only those tagged "Effect", so effects from the previous move do not carry over.
        if (m_Animator.runtimeAnimatorController.name != "m" + id)
        {
            ClearParticles(false);
        }
        LoadOverride(move.Move.DisplayId, () =>
        {
            // CombatFighterManager passes 1 for the winning side and 2 for the losing side. These
            // writes come after RevertAnimstate has replayed the old values, so they override
            // them.
            ChangeState("Success", success);
            ChangeState("Transition", false);
            ChangeState("Move", null, false);
            EffectCallback.AttemptInvoke();
            EffectCallback = null;
            // Tagged effects are cleared once the move's state length plus Friction has passed.
            StartCoroutine(OnAnimationFinished(() =>
             {
                 ClearParticles();
             }));
        });
    }

    /// <summary>
    /// With includeTag true, only handlers tagged "Effect" stop; with false, every EffectHandler
    /// below this object stops. Two-stage handlers get ForceStop instead of Stop.
    /// </summary>
    public void ClearParticles(bool includeTag = true)
    {
		var handlers = GetComponentsInChildren<EffectHandler>().ToList();
		for (int i = 0; i < handlers.Count; i ++)
        {
			if (handlers[i].tag == "Effect" || !includeTag)
			{
				var twoStage = handlers[i] as TwoStageParticleHandler;
				if(twoStage == null)
				{
					handlers[i].Stop();
				}
				else
				{
					twoStage.ForceStop();
				}
			}
        }
    }

    public void Generic(Skill offense)
    {
        StopIdleLoop();
        if(offense != null)
        {
            int pos = (int)offense.Move.Position;
            // Unlike PerformMove, the avatar is applied at once here, because no controller load
            // follows.
            SetAvatar(pos <= 1 ? MyAvatar : AverageAvatar, true);
            if (pos <= 1)
            {
                RotateFighter(m_StartRotation);
            }
            else if (pos >= 2 && pos <= 11)
            {
                RotateFighter(0f, 90f, 0f);
            }
            // Only the first target is used, as the reaction "Type"; "Id" receives the offense
            // body part.
            int reaction = (int)offense.Move.Targets[0];
            int part = (int)offense.MoveInfo.OffensePart;
            ChangeState("Id", part);
            ChangeState("Success", 0);
            ChangeState("Type", reaction);
            ChangeState("Transition", false);
            ChangeState("Move", null, false);
        }
    }

    public void LoadOverride(string name, System.Action callback)
    {
        StopIdleLoop();
        string path = "animations/controllers/character/moves/" + name + ".controller";
        // Completion goes through OnOverrideControllerLoaded, which assigns the controller and
        // replays state before the caller's callback.
        Assets.LoadAsset<AnimatorOverrideController>(this, "animations/combat", path, (controller) =>
        {
            OnOverrideControllerLoaded(controller, callback);
        }, true);
    }

    private void OnOverrideControllerLoaded(AnimatorOverrideController controller, System.Action callback)
    {
        if (m_Animator == null)
        {
            ReassignFighter();
        }

        if (m_Animator != null)
        {
            m_Animator.runtimeAnimatorController = controller;
            RevertAnimstate(false);
        }

        StopIdleLoop();

        callback.Invoke();
    }

    public void RevertAnimstate(bool setMove = false)
    {
        StopIdleLoop();
        SetAvatar(m_Current);
        // Passing modify false leaves the dictionary unchanged while its keys are being
        // enumerated.
        foreach (var key in m_AnimState.Keys)
        {
            ChangeState(key, m_AnimState[key], false);
        }
        if (setMove)
        {
            ChangeState("Move", true);
        }
    }

    public void Misc(int type)
    {
        ClearParticles();
        StopIdleLoop();
        SetAvatar(MyAvatar);
        m_Animator.ResetTrigger("Idle");
        ChangeState("Misc", null, false);
        ChangeState("Transition", false);
        ChangeState("Type", type);
        // Types 2 and 15 show the stool at the body-size offset. CombatFighterManager's Sit uses
        // 15.
        if (type == 2 || type == 15)
        {
            m_Stool.SetActive(true);
            m_Stool.transform.localPosition = m_StoolPos[BodySize.Id];
        }
        // Types 5 through 10 turn the fighter round. PlayWinningAnims in the manager uses 5 to 8.
        if (type >= 5 && type < 11)
        {
            RotateFighter(0f, 180f, 0f);
        }
    }

    /// <summary>
    /// Start the fighter animation to transition to come to the middle of the cage
    /// </summary>
    public void Transition(int type, System.Action callback = null, System.Action impact = null)
    {
        PrefabSingleton<EffectManager>.Instance.StopSubmission();
        StopIdleLoop();
        SetAvatar(AverageAvatar);
        ChangeState("Transition", true);
        ChangeState("Id", 0);
        ChangeState("Success", 0);
        ChangeState("Type", type);
        // Replaces any callback still pending from an earlier transition.
        m_Callback = callback;
        // Example: with a state length of 2.0 s, impact fires at 1.6 s and the callback at 2.0 s,
        // unless a later StopAllCoroutines cancels both.
        StartCoroutine(OnTransitionDone(impact));
    }

    public void CageIdleMisc()
    {
        ClearParticles();
        // Cancels pending callbacks and the idle loop's coroutine but leaves m_Looping unchanged.
        StopAllCoroutines();
        SetAvatar(MyAvatar);
        ChangeState("Transition", false);
        ChangeState("Type", 1);
        ChangeState("Idle", null, false);
        ChangeState("IdlePos", 0);
        ChangeState("Success", 0);
    }

    public void ResetFighter(CagePosition position)
    {
        ClearParticles();
        Position = position;
        int p = (int)Position;
        // Positions 0 and 1 use the fighter's own avatar; every other position uses AverageAvatar.
        SetAvatar(p <= 1 ? MyAvatar : AverageAvatar);
        ChangeState("Transition", false);
        ChangeState("Type", 0);
        ChangeState("Idle", null, false);
        ChangeState("IdlePos", p);
        ChangeState("Success", 0);
        if (m_Stool != null) { m_Stool.SetActive(false); }
        // Only position 1 starts the random idle loop. Positions 0 and 1 restore the start facing,
        // and 2 through 11 turn the fighter 90°.
        if (p == 0)
        {
            StopIdleLoop();
            RotateFighter(m_StartRotation);
        }
        else if (p == 1)
        {
            BeginLoop();
            RotateFighter(m_StartRotation);
        }
        else if (p >= 2 && p <= 11)
        {
            StopIdleLoop();
            RotateFighter(0f, 90f, 0f);
        }
    }

    private void StopIdleLoop()
    {
        // Stops every coroutine on this component, so pending OnAnimationFinished and
        // OnTransitionDone callbacks never run.
        StopAllCoroutines();
        m_Looping = false;
    }

    private void BeginLoop()
    {
        if (!m_Looping)
        {
            // m_Looping stops a second chain from starting while one is already waiting.
            StopCoroutine("OnAnimationLooped");
            m_Looping = true;
            m_Loops = Utilities.GetRandom(1, 6);
            // Waits for m_Loops plays of the current state and then runs CheckIdles. CheckIdles
            // calls back into here, so the chain repeats until StopIdleLoop runs.
            StartCoroutine(OnAnimationLooped(m_Loops, CheckIdles));
        }
    }

    private void CheckIdles()
    {
        // Clears m_Looping so that the BeginLoop call at the end is not skipped.
        StopIdleLoop();
        ChangeState("Idle", null, false);
        ChangeState("IdlePos", 1, false);
        // A chance of 1–35 picks Type 1, 36–70 picks 2 and 71–90 picks 3; anything else, including
        // 0, picks 4. For example, 50 picks Type 2.
        int chance = Utilities.GetRandom(0, 101);
        if (chance > 0 && chance <= 35)
        {
            ChangeState("Type", 1, false);
        }
        else if (chance > 35 && chance <= 70)
        {
            ChangeState("Type", 2, false);
        }
        else if (chance > 70 && chance <= 90)
        {
            ChangeState("Type", 3, false);
        }
        else
        {
            ChangeState("Type", 4, false);
        }
        BeginLoop();
    }

    public void MoveToWinPosition()
    {
        ClearParticles();
    }

    /// <summary>
    /// The manager starts this with its own StartCoroutine, so the coroutine belongs to the
    /// manager, and this component's StopAllCoroutines does not cancel the wait.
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

    public void MoveToCenter(System.Action callback, int value = 3)
    {
        ClearParticles();
        Misc(value);
        // Restores the start facing after Misc, which turns the fighter for values 5 through 10.
        RotateFighter(m_StartRotation);
        StartCoroutine(OnAnimationFinished(callback));
    }

    public void MoveToIdle(int value)
    {
        ClearParticles();
        StopAllCoroutines();
        Misc(value);
    }

    public void TKO(BodyPart target, System.Action callback)
    {
        ClearParticles();
        StopIdleLoop();
        RotateFighter(m_StartRotation);
        SetAvatar(MyAvatar);
        ChangeState("KO", null, false);
        // Head maps to 6, Torso to 7, Leg to 8 and None to 11; the manager uses None for the
        // winning side. Any other part leaves "Type" as it was.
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
        else if (target == BodyPart.None)
        {
            ChangeState("Type", 11);
        }
        StartCoroutine(OnAnimationFinished(callback));
    }

    public void KOBegin()
    {
        ClearParticles();
        RotateFighter(m_StartRotation);
        StopIdleLoop();
        SetAvatar(MyAvatar);
        ChangeState("KO", null, false);
        ChangeState("Type", 1);
    }

    public void KOIntro(bool attacking)
    {
        ClearParticles();
        RotateFighter(m_StartRotation);
        StopIdleLoop();
        SetAvatar(MyAvatar);
        ChangeState("KO", null, false);
        if (attacking)
        {
            ChangeState("Type", 2);
        }
        else
        {
            ChangeState("Type", 3);
        }
    }

    public void KOOver(bool success, bool isOffence, bool isSparring, System.Action callback)
    {
        ClearParticles();
        StopIdleLoop();
        SetAvatar(MyAvatar);
        Debug.Log("KO Over - success : " + success + " isOffense : " + isOffence + " isSparring : " + isSparring);
        if(!isSparring)
        {
            ChangeState("KO", null, false);
            if(success)
            {
                // Outside sparring, a success plays 12 for the offence side and 13 for the defence
                // side; a failure plays 4 and 5.
                ChangeState("Type", isOffence ? 12 : 13);
            }
            else
            {
                ChangeState("Type", isOffence ? 4 : 5);
            }
            StartCoroutine(OnAnimationFinished(callback, true));
        }
        else
        {
            // In sparring, the defender plays Type 14 and waits. The attacker returns to idle
            // through ResetFighter and never runs its callback, which is why the manager hands the
            // real callback to the defending side.
            if(!isOffence)
            {
                ChangeState("KO", null, false);
                ChangeState("Type", 14);
                StartCoroutine(OnAnimationFinished(callback, true));
            }
            else
            {
                ResetFighter(Position);
            }
        }
    }

    public void Submission(bool won, System.Action callback = null)
    {
        ClearParticles();
        StopIdleLoop();
        SetAvatar(MyAvatar);
        RotateFighter(0f, 90f, 0f);
        ChangeState("KO", null, false);
        // Type 9 is the winner and 10 the loser, both facing 90°.
        if (won)
        {
            ChangeState("Type", 9);
        }
        else
        {
            ChangeState("Type", 10);
        }
        StartCoroutine(OnAnimationFinished(callback));
    }

    private IEnumerator OnTransitionDone(System.Action impact)
    {
        // Waits until after this frame's animator update, so the length read belongs to the state
        // that the new parameters selected.
        yield return new WaitForEndOfFrame();
        AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
        float time = info.length;
        // Impact fires 0.4 s before the state ends, and m_Callback fires 0.4 s after that.
        float impactTime = time - 0.4f;
        yield return new WaitForSeconds(impactTime);
        impact.AttemptInvoke();
        yield return new WaitForSeconds(0.4f);
        if (m_Callback != null)
        {
            m_Callback();
            m_Callback = null;
        }
    }

    private IEnumerator OnAnimationFinished(System.Action callback, bool printLog = false)
    {
        yield return new WaitForEndOfFrame();
        AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
        float time = info.length;
        yield return new WaitForSeconds(time + Friction);
        if (printLog) { Debug.Log("AnimFinished"); }
        callback.AttemptInvoke();
    }

    private IEnumerator OnAnimationPartlyFinished(System.Action callback, float multiplier)
    {
        yield return new WaitForEndOfFrame();
        AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
        float time = info.length;
        yield return new WaitForSeconds(time * multiplier);
        callback.AttemptInvoke();
    }

    private IEnumerator OnAnimationLooped(int amount, System.Action callback)
    {
        yield return new WaitForEndOfFrame();
        AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
        // Example: a length of 1.5 s with amount 3 waits 4.5 s plus Friction.
        float time = info.length * amount;
        yield return new WaitForSeconds(time + Friction);
        callback.AttemptInvoke();
    }

    private void RotateFighter(float x, float y, float z)
    {
        RotateFighter(new Vector3(x, y, z));
    }

    private void RotateFighter(Vector3 angles)
    {
        transform.localRotation = Quaternion.Euler(angles);
    }

    /// <summary>
    /// Dispatches on the runtime type: int, float and bool set the matching parameter, and null or
    /// any other value fires a trigger. For example, ChangeState("Type", 3) calls SetInteger and
    /// stores m_AnimState["Type"] = 3. If no Animator is found, nothing is set or recorded.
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
}
