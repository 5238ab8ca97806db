using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns both fighters, the referee, the announcer and the ring girl, and spins the cage view from
/// drag velocity.
/// </summary>
public class CombatFighterManager : MonoBehaviour
{
    private float m_CurrentSeesaw;
    private float m_CurrentRotation;
    private Vector2 m_Velocity;
    private Avatar m_AverageAvatar;

    public CombatFighterController Opponent { get; private set; }
    public CombatFighterController Player { get; private set; }
    public RingGirlController RingGirl { get; private set; }
    public RefereeController Referee { get; private set; }
    public AnnouncerController Joe { get; private set; }
    public Transform MovementRoot { get; private set; }
    public Transform MovementCenter { get; private set; }

    /// <summary>
    /// Called before Start, is responsible for assigning the right game objects to the local variables
    /// </summary>
    private void Awake()
    {
        // Grab all fighters
        MovementRoot = transform.FindChild("Root");
        MovementCenter = MovementRoot.FindChild("Center");
        // Player is always the left fighter and Opponent the right; every isLeft and leftWon flag
        // maps onto this.
        Player = MovementCenter.FindComponent<CombatFighterController>("Left");
        Opponent = MovementCenter.FindComponent<CombatFighterController>("Right");
        RingGirl = transform.FindComponent<RingGirlController>("RingGirl");
        Referee = transform.FindComponent<RefereeController>("Referee");
        Joe = transform.FindComponent<AnnouncerController>("Joe");
    }

    void Start()
    {
        DisableRingGirl();
    }

    /// <summary>
    /// Called every frame
    /// </summary>
    private void Update() 
    {
        // Below a speed of about 0.45 per frame the spin is snapped to zero so it does not creep
        // forever.
        if(m_Velocity.sqrMagnitude < 0.2f)
        {
            m_Velocity = Vector2.zero;
        }
        MovementRoot.Rotate(0f, -m_Velocity.x, 0f);
        // Damps the velocity by 10% each frame, so it decays at the frame rate, not by time.
        m_Velocity -= m_Velocity * 0.1f;
    }

    public void SpawnSkeleton(System.Action callback)
    {
        string path = "equipment/models/skeleton_bd1.fbx";
        Assets.LoadAsset<GameObject>(this, "equipment/models/bd1", path, (skeleton) =>
        {
            GameObject child = Utilities.Clone(skeleton);
            Animator animator = child.GetComponent<Animator>();
            if (animator == null)
            {
                Debug.LogWarning("No animator on skeleton, adding one!", child);
                animator = child.AddComponent<Animator>();
            }
            // Only the avatar of the bd1 skeleton is kept; the clone is destroyed.
            // SetAverageAvatar must run after the callback fires.
            m_AverageAvatar = animator.avatar;
            Destroy(child.gameObject);
            callback.AttemptInvoke();
        }, true);
    }

    /// <summary>
    /// Called from the CombatManager when the local player and opponent are spawned
    /// </summary>
    public void SetAverageAvatar()
    {
        Player.AverageAvatar = m_AverageAvatar;
        Opponent.AverageAvatar = m_AverageAvatar;
    }

    public void SetMaxDistance(float max)
    {
    }

    /// <summary>
    /// Get the attachment point from a fighter
    /// </summary>
    public Transform GetAttachment(bool isLeft, Locations location)
    {
        if (isLeft)
        {
            return Player.GetAttachPoint(location);
        }
        else
        {
            return Opponent.GetAttachPoint(location);
        }
    }

    public List<Transform> GetAttachment(bool isLeft, List<Locations> locations)
    {
        List<Transform> list = new List<Transform>();
        locations.ForEach(l => list.Add(GetAttachment(isLeft, l)));
        return list;
    }

    /// <summary>
    /// Called from the cage animation controller after the round bell
    /// </summary>
    public void Sit()
    {
        Player.Misc(15);
        Opponent.Misc(15);
    }

    /// <summary>
    /// Called from the cage animation controller after the round begins
    /// </summary>
    public void Stand()
    {
        Player.Misc(16);
        Opponent.Misc(16);
    }

    /// <summary>
    /// Called from the CageAnimationManager when a winner is decided
    /// </summary>
    public void MoveToWonPosition()
    {
        Player.MoveToWinPosition();
        Opponent.MoveToWinPosition();
        Joe.SetActive(true);
        Joe.ResetAnimation();
    }

    /// <summary>
    /// Called from the CageAnimationManager - base on which fighter won
    /// </summary>
    public void PlayWinningAnims(bool leftWon)
    {
        if (leftWon)
        {
            Player.Misc(6);
            Opponent.Misc(7);
            Referee.RaiseLeft();
        }
        else
        {
            Player.Misc(5);
            Opponent.Misc(8);
            Referee.RaiseRight();
        }
    }

    public void MoveRefereeToStart(bool instant = false)
    {
    }

    /// <summary>
    /// Called from the CageManager after the round bell to bring the fighters
    /// into the cage
    /// </summary>
    public void MoveFightersToCenter(System.Action callback, int value = 3)
    {
        Player.MoveToCenter(callback, value);
        // Only the player's finish callback is passed on, so the caller is notified once.
        Opponent.MoveToCenter(() => {}, value);
    }

    /// <summary>
    /// Called from the CageManager to bring the fighters to their start positions
    /// </summary>
    public void MoveFightersToStart(bool delay)
    {
        // Started on the manager, so a fighter's own StopAllCoroutines does not cancel the start
        // walk.
        StartCoroutine(Opponent.MoveToStart(delay));
        StartCoroutine(Player.MoveToStart(delay));
    }

    /// <summary>
    /// Disable or Enable objects in the scene
    /// </summary>
    public void ToggleJoe(bool state)
    {
        if (Joe != null)
        {
            Joe.SetActive(state);
        }
    }

    /// <summary>
    /// Disable or Enable objects in the scene
    /// </summary>
    public void EnableRingGirl(int round)
    {
        if (RingGirl != null)
        {
            RingGirl.SetBoardText(round);
            RingGirl.SetActive(true);
        }
    }

    /// <summary>
    /// Disable or Enable objects in the scene
    /// </summary>
    public void DisableRingGirl()
    {
        if (RingGirl != null)
        {
            RingGirl.SetActive(false);
        }
    }

    public void ToggleReferee(bool state)
    {
        if (Referee != null)
        {
            Referee.SetActive(state);
        }
    }

    /// <summary>
    /// Disable or Enable objects in the scene
    /// </summary>
    public void HideRingGirl()
    {
        if (RingGirl != null)
        {
            RingGirl.SetActive(false);
        }
    }

    public void DescisionIdle()
    {
        Player.MoveToIdle(9);
        Opponent.MoveToIdle(10);
    }

    public void TKO(CagePosition pos, bool leftWon, BodyPart target, System.Action callback)
    {
        if (pos == CagePosition.Standing)
        {
            // TKO
            if (leftWon)
            {
                // The loser plays the TKO on the struck body part and owns the callback, while the
                // winner plays the None variant.
                Opponent.TKO(target, callback);
                Player.TKO(BodyPart.None, null);
            }
            else
            {
                Player.TKO(target, callback);
                Opponent.TKO(BodyPart.None, null);
            }
        }
        else
        {
            Submission(leftWon, false, callback);
        }
    }

    public void PerformMove(bool isLeftOffense, Skill winner, bool leftWon, Skill defense = null, Skill offense = null)
    {
        // winner is dereferenced here, so the null check below it never protects this line.
        int moveId = winner.Move.Id.GetSkillIndex();
        bool bothMove = true;
        // A plain defensive win plays the move only on the defender; the loser does the generic
        // reaction to the offense.
        if(winner != null && winner == defense)
        {
            var info = winner.MoveInfo;
            if(!info.IsSpecialDefense)
            {
                bothMove = false;
            }
        }

        if(bothMove)
        {
            // Success value 1 goes to the side that won and 2 to the side that lost.
            Player.PerformMove(moveId, (leftWon) ? 1 : 2);
        	Opponent.PerformMove(moveId, (leftWon) ? 2 : 1);
        }
        else
        {
            if (!leftWon)
            {
                Player.Generic(offense);
                Opponent.PerformMove(moveId, (leftWon) ? 2 : 1);
            }
            else
            {
                Player.PerformMove(moveId, (leftWon) ? 1 : 2);
                Opponent.Generic(offense);
            }
        }
    }

    public void PerformMove(bool isLeftOffense, Skill winner, Skill offense, bool leftWon, int value, Skill defense = null)
    {
        // Set before the moves start, so the winner's particle spawns when its move controller has
        // loaded.
        SetParticleCallback(leftWon, () =>
        {
            PrefabSingleton<EffectManager>.Instance.SpawnMoveParticle(winner, this, leftWon, value);
        });
        PerformMove(isLeftOffense, winner, leftWon, defense, offense);
    }

    private void SetParticleCallback(bool left, System.Action callback)
    {
        if (left)
        {
            Player.EffectCallback = callback;
        }
        else
        {
            Opponent.EffectCallback = callback;
        }
    }

    public void PerformTransition(int left, int right, CagePosition newPos, CagePosition oldPos, System.Action callback = null, System.Action impact = null)
    {
        PrefabSingleton<SFXManager>.Instance.Transition();
        // Only the player's transition reports the impact and completion callbacks.
        Player.Transition(left, callback, impact);
        Opponent.Transition(right);
    }

    public void CageIdleMisc()
    {
        Player.CageIdleMisc();
        Opponent.CageIdleMisc();
    }

    /// <summary>
    /// Reset the players position and rotatation to the neutral calibrated state
    /// </summary>
    public void ResetPosition()
    {
        m_CurrentRotation = 0f;
        m_CurrentSeesaw = 0f;
        MovementRoot.localRotation = Quaternion.Euler(new Vector3(0f, m_CurrentRotation, 0f));
        MovementCenter.localPosition = new Vector3(m_CurrentSeesaw, 0f, 0f);
    }

    /// <summary>
    /// Called from the TKOSequence when the KO sequence has began
    /// </summary>
    public void KOBegin(bool leftOffence)
    {
        if(!leftOffence)
        {
            Player.KOBegin();
        }
        else
        {
            Opponent.KOBegin();
        }
    }

    /// <summary>
    /// Called from the TKOSequence when the KO sequence is playing
    /// </summary>
    public void KOIntro(bool leftOffence)
    {
        if(leftOffence)
        {
            Player.KOIntro(true);
            Opponent.KOIntro(false);
        }
        else
        {
            Opponent.KOIntro(true);
            Player.KOIntro(false);
        }
    }

    /// <summary>
    /// Called from the TKOSequence when the KO sequence has ended - send the final callback to the sequencer
    /// </summary>
    public void KOOver(bool success, bool leftOffence, bool isSparring, System.Action callback)
    {
        if(!isSparring)
        {
            Player.KOOver(success, leftOffence, isSparring, callback);
            // Outside sparring the player always holds the callback; in sparring it follows the
            // defender, because the attacker resets without calling back.
            Opponent.KOOver(success, !leftOffence, isSparring, () => {});
        }
        else
        {
            if(leftOffence)
            {
                Player.KOOver(success, leftOffence, isSparring, () => {});
                Opponent.KOOver(success, !leftOffence, isSparring, callback);
            }
            else
            {
                Player.KOOver(success, leftOffence, isSparring, callback);
                Opponent.KOOver(success, !leftOffence, isSparring, () => {});
            }
        }
    }

    public void Submission(bool isLeft, bool isStanding, System.Action callback)
    {
        if(isLeft)
        {
            Player.Submission(true, callback);
            Opponent.Submission(false);
        }
        else
        {
            Opponent.Submission(true, callback);
            Player.Submission(false);
        }
    }

    public void ApplyForce(bool isLeftOffense, string id)
    {
    }

    public void SetVelocity(Vector2 deltaPos)
    {
        // Scales a drag delta to velocity per second. Only the x part is kept, and it turns into
        // yaw in Update.
        Vector2 delta = deltaPos * 0.01f;
        m_Velocity = delta / Time.deltaTime;
        m_Velocity.y = 0f;
    }

    public void StopRotation()
    {
        m_Velocity = Vector2.zero;
    }

    public void ResetRotatation()
    {
        StopRotation();
        MovementRoot.localRotation = Quaternion.identity;
    }
}
