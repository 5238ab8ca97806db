/*
 * Drives a two-fighter combat scene and sends each combat beat to both fighters in matching pairs.
 * It finds the left and right fighters, the ring girl, the referee and Joe under its transform,
 * then loads a shared skeleton avatar, equipment and animator controllers. Initialise must finish
 * before anything plays, because the combat and outro controllers and the average avatar are only
 * set inside its load callbacks. Most beats join the two fighters' completion callbacks through a
 * Task sized to the number of Increment calls wired to it. m_SkillCounts lets combos play their
 * intro and full move only on first use, and drag input spins the movement root with a decaying
 * velocity.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LanbeTia.Unity;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatFighterManager : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Upper bound for the idle-cycle draw in ResetFighterPositions; the draw is divided by
        /// this value to get a fraction.
        /// </summary>
        private const int MaxIdleChunks = 3;

        /// <summary>
        /// Path prefix shared by the character combat controllers and the per-move override
        /// controllers.
        /// </summary>
        protected const string AnimatorRoot = "animations/controllers/character/";

        #endregion

        #region Private Members

        private float m_CurrentSeesaw           = 0.0f;
        private float m_CurrentRotation         = 0.0f;
        /// <summary>
        /// Y rotation in degrees applied each frame by Update; only x is used, since SetVelocity
        /// zeroes y.
        /// </summary>
        private Vector2 m_Velocity              = Vector2.zero;

        /// <summary>
        /// Read from the skeleton model in SpawnSkeleton and handed to both fighters by
        /// SetAverageAvatar.
        /// </summary>
        private Avatar m_AverageAvatar;
        /// <summary>
        /// Uses per skill id since the last ResetSkillCounts; a count of 1 marks a skill's first
        /// use, which lets combos play their intro and full move.
        /// </summary>
        private Dictionary<string, int> m_SkillCounts;

        /// <summary>
        /// Chosen in KOBegin and reused by KOIntro and KOOver, so both fighters play the same KO
        /// variant.
        /// </summary>
        private int m_KOType = 0;

        /// <summary>
        /// Set by Initialise's load callbacks and null until then, so every method that assigns
        /// these needs Initialise to have completed.
        /// </summary>
        private RuntimeAnimatorController m_CombatController;
        private RuntimeAnimatorController m_OutroController;

        #endregion

        #region Public Properties

        public CombatFighterController Opponent { get; private set; }
        public CombatFighterController Player { get; private set; }
        public RingGirlController RingGirl { get; private set; }
        public RefereeController Referee { get; private set; }

        public AnnouncerController Joe { get; private set; }
        public Transform MovementRoot { get; private set; }
        public Transform MovementCenter { get; private set; }
        public bool LastMove { get; set; }
        #endregion

        #region Private Methods

        private void Awake()
        {
            // Update rotates Root, so both fighters under Center turn together.
            MovementRoot = transform.FindChild("Root");
            MovementCenter = MovementRoot.FindChild("Center");

            Player = MovementCenter.FindComponent<CombatFighterController>("Left");
            Opponent = MovementCenter.FindComponent<CombatFighterController>("Right");

            RingGirl = transform.FindComponent<RingGirlController>("RingGirl");
            Referee = transform.FindComponent<RefereeController>("Referee");
            Joe = transform.FindComponent<AnnouncerController>("Joe");
            ResetSkillCounts();
        }

        void Start()
        {
            DisableRingGirl();
        }


        void Update()
        {
            // Below a squared magnitude of 0.2 (about 0.45) the velocity snaps to zero, so the
            // tail of the decay stops instead of creeping on.
            if (m_Velocity.sqrMagnitude < 0.2f)
                m_Velocity = Vector2.zero;
            MovementRoot.Rotate(0, -m_Velocity.x, 0);
            // Decays 10% per frame: an x of 10 rotates 10, then 9, then 8.1 degrees on successive
            // frames, until it falls under the snap threshold.
            m_Velocity -= m_Velocity * 0.1f;
        }

        #endregion

        #region Public Methods

        public void Initialise(Match match, Action callback)
        {
            Initialise(match.Player.Profile.Customisation, match.Opponent.Profile.Customisation, callback);
        }

        public void Initialise(CustomiseState player, CustomiseState opponent, Action callback)
        {
            // First stage: a Task of 3, incremented once each by SpawnSkeleton and the two
            // SetEquipment calls below; its body then starts the controller loads.
            Task task = new Task(3, () =>
            {
                RuntimeAnimatorController intro = null;

                bool skipIntro = (Singleton<CombatInfo>.Instance.SkipBruce);
                // Sized to the LoadAnimatorController calls actually made below: 2 when the intro
                // load is skipped, 3 otherwise.
                int numCallbacks = (skipIntro) ? 2 : 3;

                Task animationCallback = new Task(numCallbacks, () =>
                {
                    // The avatar reaches the fighters before their animator is set. Fighters then
                    // start on the intro controller, or directly on combat when the intro is
                    // skipped.
                    SetAverageAvatar();
                    AssignAnimator((skipIntro) ? m_CombatController : intro);
                    callback.AttemptInvoke();
                });

                LoadAnimatorController("combat", (anim) => 
                {
                    m_CombatController = anim;
                    animationCallback.Increment();
                });

                LoadAnimatorController("combatoutro", (anim) =>
                {
                    m_OutroController = anim;
                    animationCallback.Increment();
                });

                if (!skipIntro)
                {
                    LoadAnimatorController("combatintro", (anim) =>
                    {
                        // intro is captured by the closure, so animationCallback sees the loaded
                        // controller when it runs.
                        intro = anim;
                        animationCallback.Increment();
                    });
                }
            });

            // These three loads run side by side; the order they finish in does not matter,
            // because each one only increments the shared task.
            SpawnSkeleton(task.Increment);
            Player.SetEquipment(player, task.Increment);
            Opponent.SetEquipment(opponent, task.Increment);
        }

        public static void LoadAnimatorController(string type, Action<RuntimeAnimatorController> callback)
        {
            string mainFolder = "combat";

            // Example: type "CombatIntro" gives root "animations/combat" and asset
            // "animations/controllers/character/combat/combatintro.controller".
            string category = type.ToLower();
            string root = "animations/" + mainFolder;
            string asset = AnimatorRoot + mainFolder + "/" + category + ".controller";

            // The method is static, so the load is hosted on the Game singleton rather than on
            // this component.
            Assets.LoadAsset(MonoSingleton<Game>.Instance, root, asset, callback);
        }

        public void AssignAnimator(RuntimeAnimatorController controller)
        {
            Player.SetAnimator(controller);
            Opponent.SetAnimator(controller);
        }

        public void SpawnSkeleton(Action callback)
        {
            string path = "equipment/models/skeleton_bd1.fbx";
            Assets.LoadAsset<GameObject>(this, "equipment/models/bd1", path, (skeleton) =>
            {
                // The model is cloned only to read its Animator avatar; the clone is destroyed
                // right after, and only the avatar is kept.
                GameObject skullBase = Utilities.Clone(skeleton);

                Animator component = skullBase.GetComponent<Animator>();
                if (component == null)
                {
                    Debug.LogWarning("No animator on skeleton, adding one!", skullBase);
                    // Adding an Animator lets the avatar read below go ahead instead of failing on
                    // a null component.
                    component = skullBase.AddComponent<Animator>();
                }

                m_AverageAvatar = component.avatar;
                Destroy(skullBase.gameObject);

                callback.AttemptInvoke();
            });
        }

        public void SetAverageAvatar()
        {
            Player.AverageAvatar = m_AverageAvatar;
            Opponent.AverageAvatar = m_AverageAvatar;
        }

        public void ResetSkillCounts()
        {
            m_SkillCounts = new Dictionary<string, int>();
        }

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

        /// <summary>
        /// Returns one transform per location, in the same order; an empty list gives an empty
        /// result.
        /// </summary>
        public List<Transform> GetAttachment(bool isLeft, List<Locations> locations)
        {
            List<Transform> list = new List<Transform>();
            locations.ForEach(l =>
            {
                list.Add(GetAttachment(isLeft, l));
            });

            return list;
        }

        public void MoveToWonPosition()
        {
            // Each outro beat first puts both fighters on the outro controller, replacing the
            // combat controller they may still hold.
            AssignAnimator(m_OutroController);
            Player.MoveToWinPosition();
            Opponent.MoveToWinPosition();
            Joe.SetActive(true);
            Joe.ResetAnimation();
        }

        public void PlayWinningAnims(bool leftWon)
        {
            AssignAnimator(m_OutroController);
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

        public void MoveFightersToCenter(Action callback)
        {
            AssignAnimator(m_CombatController);
            // Both fighters get the same offset, and playerOrigin is inverted for the opponent, so
            // exactly one of them is the origin.
            int offset = Utilities.GetRandom(1, 4);
            // callback runs once both MoveToCenter calls have reported back.
            Task task = new Task(2, callback);

            bool playerOrigin = Utilities.GetRandomBool();
            Player.MoveToCenter(task.Increment, offset, playerOrigin);
            Opponent.MoveToCenter(task.Increment, offset, !playerOrigin);
        }

        public void MoveFightersToStart(bool delay)
        {
            AssignAnimator(m_CombatController);
            StartCoroutine(Opponent.MoveToStart(delay));
            StartCoroutine(Player.MoveToStart(delay));
        }

        public void TrainingResult(bool won)
        {
            AssignAnimator(m_OutroController);
            Player.TrainingResult(won, true);
            Opponent.TrainingResult(won, false);
        }

        public void ToggleJoe(bool state)
        {
            if (Joe != null)
            {
                Joe.SetActive(state);
            }
        }

        public void EnableRingGirl(int round)
        {
            if (RingGirl != null)
            {
                RingGirl.SetBoardText(round);
                RingGirl.SetActive(true);
            }
        }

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

        public void HideRingGirl()
        {
            if (RingGirl != null)
            {
                RingGirl.SetActive(false);
            }
        }

        public void DescisionIdle()
        {
            AssignAnimator(m_OutroController);

            Player.MoveToIdle(9);
            Opponent.MoveToIdle(10);
        }

        public void TKO(CagePosition pos, bool leftWon, BodyPart target, Action callback)
        {
            AssignAnimator(m_OutroController);
            // callback waits for both fighters' TKO calls to report back.
            Task task = new Task(2, callback);

            Player.TKO(leftWon, target, pos, task.Increment);

            Opponent.TKO(!leftWon, target, pos, task.Increment);
        }

        public void PerformMove(Skill winner, bool playerWon, Skill defense, Skill offense, Action<float> camera = null)
        {
            // The use is counted before hasIntro is worked out, so a combo's first use reads a
            // count of 1.
            AddSkill(winner);

            // Submissions always play an intro; combos play one only on their first use since the
            // last reset.
            bool hasIntro = winner.HasSecondary(SecondaryType.Submission) || (winner.HasSecondary(SecondaryType.Combo) && m_SkillCounts[winner.Id] == 1);
            
            bool uncontested = true;
            // A win is contested only when the defense skill won and it is not a special defense;
            // offense wins and special defenses are uncontested.
            if (winner != null && winner == defense)
            {
                ExtraMoveInfo info = winner.MoveInfo;
                if (!info.IsSpecialDefense)
                    uncontested = false;
            }

            string displayId = winner.Move.DisplayId;
            if (uncontested)
            {
                // Uncontested: a single override controller for the winning move is applied to
                // both fighters.
                LoadOverride(displayId, () => OnOverridesLoaded(winner, playerWon, defense, offense, hasIntro, camera), Player, Opponent);
            }
            else
            {
                // Contested: each fighter gets its own move's override, the winner's on the
                // winning side and the other skill's on the losing side. Both loads must finish
                // before the move plays.
                string contestingId = (winner == offense) ? defense.Move.DisplayId : offense.Move.DisplayId;
                Task overrideTask = new Task(2, () => OnOverridesLoaded(winner, playerWon, defense, offense, hasIntro, camera));
                LoadOverride(displayId, overrideTask.Increment, (playerWon) ? Player : Opponent);
                LoadOverride(contestingId, overrideTask.Increment, (playerWon) ? Opponent : Player);
            }
        }

        public void LoadOverride(string name, Action callback, params CombatFighterController[] fighters)
        {
            // Example: name "jab" loads bundle "animations/moves/jab" with asset
            // "animations/controllers/character/moves/jab.controller".
            string asset = AnimatorRoot + "moves/" + name + ".controller";
            Assets.LoadAsset<AnimatorOverrideController>(this, "animations/moves/" + name, asset, (controller) =>
            {
                if (controller != null)
                {
                    for (int i = 0; i < fighters.Length; i++)
                    {
                        fighters[i].SetLoadedOverride(controller);
                    }
                }
                else
                {
                    Debug.LogError("Loaded a null controller");
                }

                // callback runs even when the controller is null, so a Task waiting on it still
                // gets its increment.
                callback.AttemptInvoke();
            });
        }

        private void OnOverridesLoaded(Skill winner, bool playerWon, Skill defense, Skill offense, bool hasIntro, Action<float> camera = null)
        {
            if (!hasIntro)
                ExecuteMove(winner, playerWon, defense, offense, camera);
            else
            {
                // Extra time for the intro's loop: 2 seconds for submissions and 0.8 for combo
                // intros. ExecuteIntro adds it to the intro clip length for the camera.
                float loopLength = winner.HasSecondary(SecondaryType.Submission) ? 2.0f : 0.8f;
                ExecuteIntro(winner, playerWon, defense, offense, loopLength, camera);
            }
        }

        /// <summary>
        /// A missing id starts at 0 and is then incremented, so a first use stores 1; null skills
        /// are ignored.
        /// </summary>
        private void AddSkill(Skill skill)
        {
            if (skill != null)
            {
                if (!m_SkillCounts.ContainsKey(skill.Id))
                {
                    m_SkillCounts.Add(skill.Id, 0);
                }
                m_SkillCounts[skill.Id]++;
            }
        }

        private void ExecuteIntro(Skill winner, bool playerWon, Skill defense, Skill offense, float loopLength, Action<float> camera = null)
        {
            // The main move starts only after both fighters finish their intros.
            Task task = new Task(2, () => ExecuteMove(winner, playerWon, defense, offense));
            // Intro offset 1 goes to the winning side and 2 to the losing side.
            Player.PerformIntro(winner, (playerWon) ? 1 : 2, task.Increment);
            Opponent.PerformIntro(winner, (playerWon) ? 2 : 1, task.Increment);

            if (camera != null)
            {
                CombatFighterController loser = (playerWon) ? Player : Opponent;
                // Camera time is the loser's "Intro Success 1" clip length plus loopLength; for
                // example, a 1.5 s clip with a submission gives 3.5 s.
                StartCoroutine(loser.GetLengthOfClip((time) => camera.AttemptInvoke(time + loopLength), "Intro Success 1", 1.0f, false));
            }
        }

        private void ExecuteMove(Skill winner, bool leftWon, Skill defense, Skill offense, Action<float> camera = null)
        {
            bool uncontested = true;
            if (winner != null && winner == defense)
            {
                ExtraMoveInfo info = winner.MoveInfo;
                if (!info.IsSpecialDefense)
                    uncontested = false;
            }

            bool hasRepeatable = winner.HasSecondary(SecondaryType.Combo);
            bool hasFailedCounter = HasFailedSecondary(winner, SecondaryType.Takedown, SecondaryType.Counter, SecondaryType.Standup);

            // Non-combo moves always play. A combo plays only on its first use, so later repeats
            // skip the fighter calls and only drive the camera.
            if (!hasRepeatable || (m_SkillCounts.ContainsKey(winner.Id) && m_SkillCounts[winner.Id] == 1))
            {
                // Player takes 1 when it won and 2 when it lost, and Opponent the reverse. A
                // failed takedown, counter or standup adds 2 to both, so a left win becomes 3 and
                // 4.
                int offsetWin = (leftWon) ? 1 : 2;
                int offsetLose = (leftWon) ? 2 : 1;

                if (hasFailedCounter)
                {
                    offsetWin += 2;
                    offsetLose += 2;
                }

                // In a contested win the losing side receives the offense skill; otherwise each
                // fighter gets null.
                Player.PerformMove(winner, offsetWin, (!leftWon && !uncontested) ? offense : null);
                Opponent.PerformMove(winner, offsetLose, (leftWon && !uncontested) ? offense : null);
            }

            if (camera != null)
            {
                bool hasTakeDown = winner.HasActiveSecondary(SecondaryType.Takedown) || winner.HasActiveSecondary(SecondaryType.Standup);
                if (!hasRepeatable && !hasTakeDown)
                {
                    CombatFighterController loser = (leftWon) ? Player : Opponent;
                    StartCoroutine(loser.GetLengthOfClip((time) =>
                    {
                        // The camera stops 1.2 s before the end of the loser's "Success 1" clip,
                        // floored at 0 (a 3.0 s clip gives 1.8 s), or uses the full length when
                        // LastMove is set.
                        float calc = Mathf.Max(time - 1.2f, 0);
                        camera.AttemptInvoke(LastMove ? time : calc);
                    }, "Success 1", 0.95f, true));
                }
                else if (hasTakeDown)
                {
                    CombatFighterController loser = (leftWon) ? Player : Opponent;
                    // Active takedowns and standups wait for the whole clip.
                    StartCoroutine(loser.GetLengthOfClip((time) => camera.AttemptInvoke(time), "Success 1", 0.95f, true));
                }
                else
                {
                    // Combos without an active takedown or standup get a fixed 0.4 s.
                    float duration = 0.4f;
                    camera.AttemptInvoke(duration);
                }
            }
        }

        private bool HasFailedSecondary(Skill skill, params SecondaryType[] types)
        {
            for (int i = 0; i < types.Length; i++)
            {
                // A secondary counts as failed when the skill has it but it is not active; the
                // first such type among those passed returns true.
                if (skill.HasSecondary(types[i]) && !skill.HasActiveSecondary(types[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public void PerformMove(Skill winner, Skill offense, bool leftWon, int value, Skill defense, Action<float> camera = null )
        {
            int index = 0;
            // index becomes 1 when the winner has a failed takedown, standup or counter, and is
            // passed to SpawnMoveParticle.
            if (HasFailedSecondary(winner, SecondaryType.Takedown, SecondaryType.Standup, SecondaryType.Counter))
            {
                index = 1;
            }

            // The particle spawn is not run now; it is stored on the winning fighter as its effect
            // callback. The overload called below takes its parameters in a different order from
            // this one.
            SetParticleCallback(leftWon, () => 
            {
                PrefabSingleton<EffectManager>.Instance.SpawnMoveParticle(winner, this, leftWon, value, index);
            });

            PerformMove(winner, leftWon, defense, offense, camera);
        }
        
        private void SetParticleCallback(bool playerHasWon, Action callback)
        {
            if (playerHasWon)
            {
                Player.EffectCallback = callback;
            }
            else
            {
                Opponent.EffectCallback = callback;
            }
        }

        public void SweepAndCollide(CagePosition leftstartPos, int sweepId, Action collide)
        {
            PrefabSingleton<SFXManager>.Instance.Transition();
            // collide fires on a fixed 1.6 s timer, whenever the sweeps themselves finish.
            this.WaitFor(1.6f, collide);

            
            // The fighter on top sweeps with the negated id, so the two fighters always get
            // opposite signs.
            if (leftstartPos.IsTop())
            {
                Player.Sweep(sweepId * -1);
                Opponent.Sweep(sweepId);
            }
            else
            {
                Player.Sweep(sweepId);
                Opponent.Sweep(sweepId * -1);
            }
        }

        public void Sweep(CagePosition leftstartPos, int sweepId, Action transition)
        {
            PrefabSingleton<SFXManager>.Instance.Transition();
            // Unlike SweepAndCollide, transition waits for both sweeps to report back.
            Task task = new Task(2, () => {
                transition.AttemptInvoke();
            });

            if (leftstartPos.IsTop())
            {
                Player.Sweep(sweepId*-1, task.Increment);
                Opponent.Sweep(sweepId, task.Increment);
            }
            else
            {
                Player.Sweep(sweepId, task.Increment);
                Opponent.Sweep(sweepId * -1, task.Increment);
            }
        }

        public void Transition(int start, int end, Action collide)
        {
            // When start and end are equal or adjacent, collide is scheduled 0.2 s out, so it
            // fires as the final step begins.
            if (Mathf.Abs(start - end) <= 1)
            {
                this.WaitFor(0.2f, collide);
            }
               

            if (end != start)
            {
                // Moves one cage position per call: once both fighters finish a step, it recurses
                // from next. collide is handed on until the step that reaches end.
                int dir = (end > start) ? 1 : -1;

                int next = start + dir;
                int oppStart = (int)((CagePosition)start).FlipPosition();
                int oppNext = (int)((CagePosition)next).FlipPosition();

                Task task = new Task(2, () => {
                        Transition(next, end, (next == end) ? null : collide);
                });

                PrefabSingleton<SFXManager>.Instance.Transition();
                // The id is the sum of the step's two positions, signed by direction: going from 2
                // to 3 gives 5, and from 3 to 2 gives -5. The opponent uses the flipped positions.
                Player.Transition((start + next) * dir, task.Increment);
                Opponent.Transition((oppStart + oppNext) * dir, task.Increment);          
            }
        }

        public void CageIdleMisc()
        {
            Player.CageIdleMisc();
            Opponent.CageIdleMisc();
        }

        public void SetKOType(int value)
        {
            m_KOType = value;
        }

        public void KOBegin(bool leftOffence)
        {
            // KOBegin must run before KOIntro and KOOver, which reuse this type for both fighters.
            SetKOType(Utilities.GetRandom(1, 4));
            // The defending fighter begins the KO: Player when the opponent is attacking, Opponent
            // otherwise.
            if (!leftOffence)
            {
                Player.KOBegin();
            }
            else
            {
                Opponent.KOBegin();
            }
        }

        public void KOIntro(bool leftOffence)
        {
            Player.KOIntro(leftOffence, m_KOType);
            Opponent.KOIntro(!leftOffence, m_KOType);
        }

        public void KOOver(bool success, bool leftOffence, bool allow, Action callback)
        {
            Task task = new Task(2, callback);
            Player.KOOver(success, leftOffence, allow, m_KOType, task.Increment);
            Opponent.KOOver(success, !leftOffence, allow, m_KOType, task.Increment);
        }

        public void Submission(bool leftWon, Action callback)
        {
            Task task = new Task(2, callback);
            // Submission value 1 goes to the winning side and 2 to the losing side.
            Player.Submission((leftWon) ? 1 : 2, task.Increment);
            Opponent.Submission((leftWon) ? 2 : 1, task.Increment);
        }

        public void SetVelocity(Vector2 deltaPos)
        {
            Vector2 move = deltaPos * 0.01f;

            // Turns a position delta into degrees per frame: a deltaPos.x of 20 with a deltaTime
            // of 0.02 gives 20 * 0.01 / 0.02 = 10.
            m_Velocity = move / Time.deltaTime;
            m_Velocity.y = 0;
        }

        public void StopRotation()
        {
            m_Velocity = Vector2.zero;
        }

        public void ResetRotatation()
        {
            MovementRoot.localRotation = Quaternion.identity;
        }

        public void ResetFighterPositions(CagePosition player, CagePosition opponent)
        {
            // Two standing fighters are reset directly; any other pairing goes into a positionable
            // idle.
            if (player == CagePosition.Standing && opponent == CagePosition.Standing)
            {
                Player.ResetFighter(player);
                Opponent.ResetFighter(opponent);
            }
            else
            {
                bool playerLeft = Utilities.GetRandomBool();
                // Both fighters share one random phase, so their idles stay in step; a draw of 2
                // gives 2/3.
                float cycle = Utilities.GetRandom(0, MaxIdleChunks + 1)/(float)MaxIdleChunks;

                string playerState = string.Empty;
                string opponentState = string.Empty;

                if(player == CagePosition.Standing && opponent == CagePosition.Standing)
                {
                    playerState = " Idle " + ((playerLeft) ? "S1" : "R1");
                    opponentState = " Idle " + ((!playerLeft) ? "S1" : "R1");
                }

                Player.PositionableIdle(player, cycle, playerState);
                Opponent.PositionableIdle(opponent, cycle, opponentState);
            }
        }

        #endregion
    }

}
