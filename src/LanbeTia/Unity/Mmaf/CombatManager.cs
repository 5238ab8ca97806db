/*
 * Runs one fight from first coin toss to the summary screen. CombatTypeHandler adds the
 * CombatManager subclass that fits the match type and initialises it. Each turn goes StartTurn,
 * then skill selection and locking, then OnTurnComplete (fired by the timer or once both sides
 * lock), then the GetResults coroutine. GetResults applies the resolved exchange, and then either
 * flips roles and loops back through EndTurn, ends the round, or ends the match. The player is
 * always the "Left" side and the opponent the "Right" side, both for the turn trackers and for the
 * lock flags. The shared Match and MatchInfo objects come from the CombatInfo singleton and are
 * read and changed throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LanbeTia.Unity;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Base fight controller. Subclasses override its virtual steps, such as StartRound, EndRound,
    /// IBRHack and LeaveCombat.
    /// </summary>
    public class CombatManager : MonoBehaviour
    {
        /// <summary>
        /// Length of a turn in seconds. The same value drives the turn Timer, the HUD timer bars
        /// and the HUD's own initialisation.
        /// </summary>
        public const float TurnTime = 20f;

        /// <summary>
        /// Opening stamina when SpecialStamina is off. The side that starts on offence gets 5 and
        /// the defender gets 7; see UpdateStamina.
        /// </summary>
        private const int OffenseStamina = 5;
        private const int DefenseStamina = 7;
        /// <summary>
        /// Opening stamina when SpecialStamina is on. UpdateStamina gives both sides these values
        /// whichever side attacks.
        /// </summary>
        private const int SpecialOffenseStamina = 1;
        private const int SpecialDefenseStamina = 1;
        
        /// <summary>
        /// Per-turn selection state. m_LeftTurn belongs to the player and m_RightTurn to the
        /// opponent, and StartTurn replaces both each turn using current stamina and role.
        /// </summary>
        protected TurnTracker m_RightTurn;
        protected TurnTracker m_LeftTurn;
        protected CombatAi m_OpponentAi;
        protected CombatAi m_PlayerAi;
        protected Timer m_TurnTimer;
        
        protected MatchInfo m_Info;
        protected Match m_Match;
        protected CombatDirector m_Director;
        protected CombatHud m_Hud;

        /// <summary>
        /// Lock flags for the current turn, all cleared in StartTurn. m_LeftLock and m_RightLock
        /// gate selection and the timer bars, and the Ibr pair must both be true before OnIBROver
        /// runs.
        /// </summary>
        protected bool m_OpponentIbrLock;
        protected bool m_PlayerIbrLock;
        protected bool m_RightLock;
        protected bool m_LeftLock;

        /// <summary>
        /// Static, so it is shared by every CombatManager. It changes the opening stamina and the
        /// early-turn stamina gain in UpdateStamina.
        /// </summary>
        public static bool SpecialStamina = true;

        public CombatAi OpponentAi { get { return m_OpponentAi; } }

        protected CombatFighterManager m_Controller;

        /// <summary>
        /// Main camera object. StartTurn resets its shake, and KOAttempt shakes the camera again.
        /// </summary>
        protected GameObject m_ShakeObject;

        /// <summary>
        /// Looks up the camera and the HUD, which must be a child of this object's parent.
        /// Initialise and Update depend on m_Hud being set here.
        /// </summary>
        protected virtual void Awake()
        {
            m_ShakeObject = MonoSingleton<CameraMan>.Instance.MainCam.gameObject;
            m_Hud = transform.parent.GetComponentInChildren<CombatHud>();
        }
        
        /// <summary>
        /// Creates the turn timer. Once a turn's time runs out it calls OnTurnComplete, the same
        /// path taken when both sides lock.
        /// </summary>
        protected virtual void Start()
        {
            PrefabSingleton<CommentaryManager>.Instance.Clear();

            m_TurnTimer = new Timer(TurnTime, OnTurnComplete);
        }

        /// <summary>
        /// Decides whether the HUD settings button can be used. PvP and RankedQuick always allow
        /// it. Otherwise it needs the HUD to report CanPerformExchange, plus one of these: an
        /// active turn where the player has not locked, an unfinished tutorial, or a training
        /// replay.
        /// </summary>
        private bool CheckBtnSettingsAllowed()
        {
            // Both the early return and the CanPerformExchange comparison below use this value.
            bool allow = true; // Conditionals are easier to follow when followed by "== true" or "== false".

            if (m_Match.Type == MatchType.PvP || m_Match.Location == GameLocation.RankedQuick)
            {
                return allow;
            }

            bool isTurnActive = !m_LeftLock && m_TurnTimer.IsEnabled;
            bool isTutorialActive = !PrefabSingleton<TutorialManager>.Instance.IsComplete();
            bool canPerformExchange = m_Hud.CanPerformExchange == allow;
            bool isTutorialReplay = PrefabSingleton<TutorialManager>.Instance.IsTrainingReplay();

            return (isTurnActive || isTutorialActive || isTutorialReplay) && canPerformExchange;
        }

        /// <summary>
        /// Called every frame. It refreshes the settings button, advances the timer and redraws the
        /// timer bars.
        /// </summary>
        protected virtual void Update()
        {
            m_Hud.ToggleBtnSettings(CheckBtnSettingsAllowed());

            m_TurnTimer.Update(Time.deltaTime);

            float playerTimeLeft = m_TurnTimer.GetTimeLeft();
            // Example: with a 20 s turn and 15 s left on the timer, the unlocked bar values come
            // out as 20 - 15 = 5. A locked side's bar is pinned to the full TurnTime.
            float opponentTimeLeft = TurnTime - playerTimeLeft;

            float rTime = m_RightLock ? TurnTime : opponentTimeLeft;
            float lTime = m_LeftLock ? TurnTime : opponentTimeLeft;

            m_Hud.UpdateTimerBars(lTime, rTime);

            // Turn countdown text only appears once at least one round has begun.
            if (m_Match.Rounds.Count > 0)
            {
                m_Hud.UpdateTimers(playerTimeLeft);
            }
        }

        /// <summary>
        /// Entry point, called by CombatTypeHandler right after the component is added. It caches
        /// the director, match and info from CombatInfo, builds the player's AI, and wires the HUD
        /// callbacks. MoveImpact and KOAttempt are handed to the HUD so it can call them while it
        /// plays an exchange.
        /// </summary>
        public virtual void Initialise(CombatFighterManager controller)
        {
            m_Director = Singleton<CombatInfo>.Instance.Director;
            m_Controller = controller;
            // Turns the component on so that Update starts to run.
            enabled = true;
            
            m_Director.ToggleDisableableObjects(false);
            
            m_Match = Singleton<CombatInfo>.Instance.Match;
            m_Info = Singleton<CombatInfo>.Instance.Info;

            m_PlayerAi = new CombatAi();
            m_PlayerAi.Initialise(m_Match.Player);

            m_Hud.ToggleBleed(true);
            m_Hud.TogglePanels(true, true);
            m_Hud.Initialise(m_Match, TurnTime, MoveImpact, KOAttempt);
            m_Hud.SkillSelected += OnSkillSelected;
            m_Hud.LockPressed += OnLockPressed;
            m_Hud.QuitPressed += OnQuitPressed;
            m_Hud.SkipIbr += OnSkipIbr;
            m_Hud.HideSkills(true, false);

            UpdateEffects();
        }

        /// <summary>
        /// Resets the HUD, effects and fighter positions for a new round. It advances the match
        /// round, then tosses the coin with StartTurn as the callback. The coin must set attacker
        /// and defender before StartTurn, because UpdateStamina and the turn trackers read each
        /// AI's State.
        /// </summary>
        protected virtual void StartRound()
        {
            m_Director.ToggleDisableableObjects(false);

            PrefabSingleton<MusicMan>.Instance.StopAllMusic();

            m_Hud.ToggleSkills(false);
            m_Hud.ToggleObjectives(true);
            m_Hud.UpdateDeckCount(m_PlayerAi.BurnCount, m_OpponentAi.BurnCount);
            m_Match.ClearFighterEffects();
            ClearStaminaEffects();

            m_Controller.ResetFighterPositions(m_PlayerAi.Position, m_OpponentAi.Position);

            m_Match.NextRound();
            FlipCoin(StartTurn);
        }

        /// <summary>
        /// Sets who attacks first from MatchInfo.CoinStatus: a random bool for Random, the player
        /// for Player, the opponent for Opponent. Any other status leaves both states as they were.
        /// The HUD then shows the result and runs the callback.
        /// </summary>
        protected virtual void FlipCoin(Action callback = null)
        {
            if (m_Info.CoinStatus == CoinStatus.Random)
            {
                if (Utilities.GetRandomBool())
                {
                    LeftAttack();
                }
                else
                {
                    RightAttack();
                }
            }
            else if (m_Info.CoinStatus == CoinStatus.Player)
            {
                LeftAttack();
            }
            else if (m_Info.CoinStatus == CoinStatus.Opponent)
            {
                RightAttack();
            }

            m_Hud.ShowCoinStatus(m_PlayerAi.State, m_OpponentAi.State, callback);
        }

        /// <summary>
        /// Swaps roles between turns: if the player was attacking, the opponent attacks next, and
        /// the reverse.
        /// </summary>
        protected virtual void FlipTurns()
        {
            if (m_PlayerAi.State == Category.Offence)
                RightAttack();
            else
                LeftAttack();

            m_Hud.UpdatePlayerState(m_PlayerAi.State, m_OpponentAi.State);
        }

        /// <summary>
        /// Opens a turn. It clears all four lock flags, increments TurnCount and grants stamina,
        /// then builds new trackers from the updated stamina. TurnCount goes up before
        /// UpdateStamina, so the first turn of a match sees TurnCount == 1.
        /// </summary>
        protected virtual void StartTurn()
        {
            m_Hud.ToggleBleed(true);
            m_Hud.TogglePanels(true, true);

            m_Hud.ToggleTimer(true);

            m_RightLock = false;
            m_LeftLock = false;
            
            m_OpponentIbrLock = false;
            m_PlayerIbrLock = false;

            m_Match.TurnCount++;

            UpdateStamina();
            m_Match.ClearStaminaEffects();
            m_Hud.RefreshTimer();

            if (m_Match.RoundOver)
                PrefabSingleton<SFXManager>.Instance.Clacker();

            // Trackers are built after UpdateStamina so they start from this turn's regained
            // stamina.
            m_LeftTurn = new TurnTracker(m_Match.Player.Stamina, m_PlayerAi.State);
            m_RightTurn = new TurnTracker(m_Match.Opponent.Stamina, m_OpponentAi.State);
                
            UpdateHudStats();

            m_ShakeObject.ResetShake();

            m_Director.Commentary(CommType.StartTurn, m_Match);
        }

        /// <summary>
        /// Closes a turn, whether from timer expiry or from the HUD once both sides have locked. It
        /// stops the timer and disables input, and writes each tracker's unspent stamina back to
        /// its fighter before the trackers burn theirs. Results are then resolved in GetResults.
        /// </summary>
        protected virtual void OnTurnComplete()
        {
            PrefabSingleton<EffectManager>.Instance.ClearWorldEffects();
            m_Match.ClearFighterEffects();
            PrefabSingleton<SFXManager>.Instance.StopTimerBeep();

            m_TurnTimer.Toggle(false);

            m_Hud.ToggleLock(false);
            m_Hud.ToggleSkills(false);

            m_Match.Player.SetStamina(m_LeftTurn.RemainingStamina);
            m_Match.Opponent.SetStamina(m_RightTurn.RemainingStamina);

            m_LeftTurn.BurnStamina();
            m_RightTurn.BurnStamina();

            UpdateHudStats();
            ClearStaminaEffects();

            StartCoroutine(GetResults());
        }

        /// <summary>
        /// Coroutine that resolves a turn. The cards chosen by both sides are burned and the
        /// Cruncher is set up from both trackers and active effects. If a pre-combat effect fired,
        /// the panels are refreshed. After one second the results are fetched and the HUD exchange
        /// plays.
        /// </summary>
        protected virtual IEnumerator GetResults()
        {
            m_PlayerAi.BurnCards(m_LeftTurn.GetSkills());
            m_OpponentAi.BurnCards(m_RightTurn.GetSkills());
            m_Hud.UpdateDeckCount(m_PlayerAi.BurnCount, m_OpponentAi.BurnCount);

            Cruncher.Initialise(m_LeftTurn, m_RightTurn, m_Match.Player.ActiveEffects, m_Match.Opponent.ActiveEffects);

            m_Hud.HideSkills(false, true);

            m_Hud.DisableHighlights();

            if (Cruncher._Holder.HasPreCombatTriggered())
            {
                PreUpdatePanels();
                m_Hud.UpdatePanelEffects(m_Match.Player.ActiveEffects, m_Match.Opponent.ActiveEffects);
            }

            // Fixed pause so any pre-combat panel updates can be seen before results are applied.
            yield return new WaitForSeconds(1f);

            List<CruncherResult> unfiltered = Cruncher.GetResults();
            // A new turn record is opened first, so that every result recorded below by MoveImpact
            // or RemoveVoidResults goes into this turn.
            m_Match.Stamp.CurrentRound.AddNewTurn();

            for (int i = 0; i < unfiltered.Count; i++)
                ApplyResult(unfiltered[i]);

            // The filter removes from the same list object, so unfiltered and result both hold the
            // filtered list after this call.
            List<CruncherResult> result = RemoveVoidResults(unfiltered);
            m_Hud.RefreshObjectives();
            
            m_Hud.StartExchange(m_LeftTurn, m_RightTurn, result, m_PlayerAi.Position, m_OpponentAi.Position);

            // Waits frame by frame until the HUD reports that the exchange animation has finished.
            while (!m_Hud.CanPerformExchange)
            {
                yield return null;
            }

            m_Hud.EndExchange();

            // Submission, knockout and technical knockout are checked after the exchange, so
            // MatchOver and RoundOver below reflect this turn's damage.
            m_Match.CheckForSubmission(true);
            m_Match.CheckForKnockout(true);
            m_Match.CheckForTechnicalKnockout(true);

            int turnDamage = 0;
            for (int i = 0; i < result.Count; i++)
                turnDamage += result[i].PlayerDamage + result[i].OpponentDamage;

            m_Controller.ResetSkillCounts();

            // Three outcomes: the fight goes on (roles flip, then EndTurn starts the next turn),
            // the round ends, or the match ends and both burn piles are cleared first.
            if (!m_Match.MatchOver)
            {
                if (!m_Match.RoundOver)
                {
                    FlipTurns();

                    EndTurn();
                }
                else
                {
                    StartCoroutine(EndRound());
                }
            }
            else
            {
                m_PlayerAi.ClearBurnt();
                m_OpponentAi.ClearBurnt();
                EndMatch();
            }
        }

        /// <summary>
        /// Removes results in which the attacking side has no end skill, recording each one in the
        /// current turn before removing it. The list passed in is changed in place and also
        /// returned. The i-- after each RemoveAt keeps the loop from skipping the element that
        /// slides into the removed slot.
        /// </summary>
        List<CruncherResult> RemoveVoidResults(List<CruncherResult> result)
        {
            for (int i = 0; i < result.Count; i++)
            {
                if (result[i].PlayerIsOffence)
                {
                    if (result[i].PlayerEndSkill == null)
                    {
                        m_Match.Stamp.CurrentRound.AddResultToTurn(result[i]);
                        result.RemoveAt(i);
                        i--;
                    }                
                }
                else
                {
                    if (result[i].OpponentEndSkill == null)
                    {
                        m_Match.Stamp.CurrentRound.AddResultToTurn(result[i]);
                        result.RemoveAt(i);
                        i--;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Pushes the Cruncher's ordered skills to the HUD one side at a time. A null argument
        /// leaves that side's panel untouched in that call.
        /// </summary>
        void PreUpdatePanels()
        {
           List<SortedSkill> ss = Cruncher._Holder.PlayerOrdered;

            for (int i = 0; i < ss.Count; i++)
            {
                m_Hud.UpdateSkills(ss[i].Item, null);
            }

            ss = Cruncher._Holder.OpponentOrdered;

            for (int i = 0; i < ss.Count; i++)
            {
                m_Hud.UpdateSkills(null, ss[i].Item);
            }
        }

        /// <summary>
        /// Applies a result at once only if it has no finished offence.
        /// </summary>
        void ApplyResult(CruncherResult result)
        {
            if (result.EndOffence() == null) // If no offence was completed, we must have ended in a defence skill
                MoveImpact(result);
        }

        /// <summary>
        /// HUD callback for the end of a finishing minigame. On a failed attempt it applies the KO
        /// effects first. For a knockout secondary it picks a camera path and tells the controller,
        /// and the callback runs only when the controller's KOOver finishes. For a submission
        /// secondary the callback runs at once.
        /// </summary>
        void KOAttempt(bool success, CruncherResult result, Action callback)
        {
            m_Hud.RefreshObjectives();
            ApplyMinigameResult(success, result);

            m_Director.Commentary(CommType.MinigameEnd, result);
            m_Director.AmbianceCheer(0);
            PrefabSingleton<EffectManager>.Instance.StopSubmission();

            if (result.EndOffence().HasSecondary(SecondaryType.Knockout))
            {
                bool allow = Singleton<CombatInfo>.Instance.AllowMinigame();
                string prefix = m_Director.KOPathPrefix;
                // Suffix follows the attacker: "-Right" when the player attacks, "-Left" when the
                // opponent does. Example: a failed attempt against the player gives prefix +
                // "KO-Kill" + "-Left".
                string suffix = result.PlayerIsOffence ? "-Right" : "-Left";
                string path = success ? "KO-Escape" : "KO-Kill";

                // When the minigame is not allowed, the kill path always plays and the delayed
                // impact and shake are skipped.
                if (!allow)
                {
                    path = "KO-Kill";
                }
                else
                {
                    if (!success)
                    {
                        m_Hud.Fx.PlayFxResult(WinType.KO);
                    }

                    // Unity's overloaded equality makes a destroyed component compare equal to
                    // null, so the delayed effect is only queued while this component still
                    // exists.
                    if (this != null)
                    {
                        this.WaitFor(0.2f, () =>
                        {
                            PrefabSingleton<SFXManager>.Instance.Impact(result.EndOffence(), 10);
                            GameObject cam = MonoSingleton<CameraMan>.Instance.MainCam.gameObject;
                            // A successful attempt gives a lighter shake (10) than a failed one
                            // (20).
                            int amount = success ? 10 : 20;
                            cam.Shake(amount, ObjectShake.Type.All);
                        });
                    }
                }

                MonoSingleton<CameraMan>.Instance.PlayPath(prefix + path + suffix, 0, 1, () => MonoSingleton<CameraMan>.Instance.CageCam.ToggleComplete(true));
                m_Controller.KOOver(success, result.PlayerIsOffence, allow, () =>
                {
                    callback.AttemptInvoke();
                });
            }
            else if (result.EndOffence().HasSecondary(SecondaryType.Submission))
            {
                callback.AttemptInvoke();
                MonoSingleton<CameraMan>.Instance.CageCam.ToggleComplete(true);
            }
        }

        /// <summary>
        /// Only a failed attempt changes anything. If the attacker has an end skill and the
        /// defender's result effects show KOSuccess, the KO from that skill is applied both to the
        /// defender's lasting effects and to the result's own effects.
        /// </summary>
        void ApplyMinigameResult(bool success, CruncherResult result)
        {
            if (success) // If KO was successful, don't need to apply extra effects
                return;

            bool offence = result.PlayerIsOffence;
            if (offence)
            {
                if (result.PlayerEndSkill != null && result.OpponentEffects.KOSuccess)
                {
                    m_Match.Opponent.ActiveEffects.ApplyKO(result.PlayerEndSkill.Skill);
                    result.OpponentEffects.ApplyKO(result.PlayerEndSkill.Skill);
                }
            }
            else
            {
                if (result.OpponentEndSkill != null && result.PlayerEffects.KOSuccess)
                {
                    m_Match.Player.ActiveEffects.ApplyKO(result.OpponentEndSkill.Skill);
                    result.PlayerEffects.ApplyKO(result.OpponentEndSkill.Skill);
                }
            }
        }

        /// <summary>
        /// Applies one resolved result. It records the result in the current turn, merges its
        /// effects into each fighter's lasting effects, and shows them on the fighters. It then
        /// applies the attacker's counter damage to the attacker's own profile, updates the bleed
        /// overlay and moves fighters to new cage positions. Both GetResults and the HUD exchange
        /// call it.
        /// </summary>
        protected virtual void MoveImpact(CruncherResult result)
        {
            m_Match.Stamp.CurrentRound.AddResultToTurn(result);
            m_Hud.RefreshObjectives();

            m_Match.Player.ActiveEffects.Combine(result.PlayerEffects);
            m_Match.Opponent.ActiveEffects.Combine(result.OpponentEffects);

            PrefabSingleton<EffectManager>.Instance.VisibleEffects(m_Match.Player.ActiveEffects, m_Controller.Player.Attachments, true);
            PrefabSingleton<EffectManager>.Instance.VisibleEffects(m_Match.Opponent.ActiveEffects, m_Controller.Opponent.Attachments, false);

            UpdateEffects();

            // Counter damage lands on the attacking side's profile: the player's when the player
            // attacks, otherwise the opponent's.
            if (result.PlayerIsOffence)
            {
                if (result.PlayerEffects.Counter > 0)
                {
                    m_Hud.PlayerProfile.DealDamage(result.PlayerEffects.Counter);
                }
            }
            else
            {
                if (result.OpponentEffects.Counter > 0)
                {
                    m_Hud.OpponentProfile.DealDamage(result.OpponentEffects.Counter);
                }
            }

            float overlay = 0;
            // Damage ratio as a float. Example: 60 health of 100 gives 1 - 0.6 = 0.4, which is
            // above 0.3, so the overlay updates. At 80 of 100 the ratio is 0.2 and the overlay is
            // left as it was.
            overlay = 1f - (m_Match.Player.Health / (float)m_Match.Player.MaxHealth);

            if (overlay > 0.3f)
            {
                m_Hud.Bleed.UpdateOverlay(overlay);
            }

            // CagePosition.None means the result did not move that fighter.
            if (result.PlayerEffects.Position != CagePosition.None)
                m_PlayerAi.SetPosition(result.PlayerEffects.Position);
            if (result.OpponentEffects.Position != CagePosition.None)
                m_OpponentAi.SetPosition(result.OpponentEffects.Position);
        }

        /// <summary>
        /// Prepares the HUD and resets the timer, then starts the next turn after 0.5 s. GetResults
        /// calls FlipTurns first, so the new turn uses the swapped roles.
        /// </summary>
        protected virtual void EndTurn()
        {
            m_Director.Commentary(CommType.EndTurn, m_Match);

            m_Hud.ToggleSkills(false);
            m_TurnTimer.Reset();

            UpdateHudStats();
            m_Hud.BeginHealthDrains();
            m_Hud.DeactivateLockIcon();
            m_Hud.RefreshTimer();

            this.WaitFor(0.5f, StartTurn);
        }

        /// <summary>
        /// Grants each fighter stamina at the start of a turn and records it on the match stamp. On
        /// the first turn of the first round the amounts come from MatchInfo start values or the
        /// constants. On every later turn they are gain plus bonus.
        /// </summary>
        protected virtual void UpdateStamina()
        {   
            int playerStamina = 0, opponentStamina = 0;
            if (this.m_Match.Rounds.Count == 1 && this.m_Match.TurnCount == 1)
            {
                MatchInfo info = Singleton<CombatInfo>.Instance.Info;
                // Zero start values for both sides mean a fresh opening. Positive values for both
                // are taken as given. Any other mix is logged and both sides get OffenseStamina.
                if (info.PlayerStartStamina == 0 && info.OpponentStartStamina == 0)
                {
                    // Without SpecialStamina the attacker opens with 5 and the defender with 7.
                    // With it, both sides get 1 whichever side attacks.
                    if (!SpecialStamina)
                    {
                        if(m_PlayerAi.State == Category.Offence)
                        {
                            playerStamina = OffenseStamina;
                            opponentStamina = DefenseStamina;
                        }
                        else
                        {
                            playerStamina = DefenseStamina;
                            opponentStamina = OffenseStamina;
                        }
                    }
                    else if (m_PlayerAi.State == Category.Offence)
                    {
                        playerStamina = SpecialOffenseStamina;
                        opponentStamina = SpecialDefenseStamina;
                    }
                    else
                    {
                        playerStamina = SpecialOffenseStamina;
                        opponentStamina = SpecialDefenseStamina;
                    }
                }
                else if (info.PlayerStartStamina > 0 && info.OpponentStartStamina > 0) //resume training
                {
                    playerStamina = info.PlayerStartStamina;
                    opponentStamina = info.OpponentStartStamina;
                }
                else
                {
                    Debug.LogError("Staminas do not match: Sam has done a bad thing! Match id: " + info.Id);
                    playerStamina = OffenseStamina;
                    opponentStamina = OffenseStamina;
                }

                m_Match.Stamp.SetLowestStamina(playerStamina, opponentStamina);
            }
            else
            {
                // The current stamina is recorded as a possible lowest value before this turn's
                // regain is added.
                m_Match.Stamp.SetLowestStamina(m_Match.Player.Stamina, m_Match.Opponent.Stamina);

                int oppGain = m_Match.Opponent.GetStaminaGain();
                int oppBonus = m_Match.Opponent.GetStaminaBonus();
                int playerGain = m_Match.Player.GetStaminaGain();
                int playerBonus = m_Match.Player.GetStaminaBonus();

                // Early ramp outside sparring: in the first round the turn number replaces each
                // fighter's normal gain, while the bonus still adds. Example: on turn 2 with a
                // bonus of 1, each side regains 2 + 1 = 3. From turn 4 on, the fighter's own gain
                // applies.
                if (SpecialStamina && m_Match.Location != GameLocation.Sparring && m_Match.Rounds.Count == 1 && m_Match.TurnCount < 4)
                {
                    oppGain = m_Match.TurnCount;
                    playerGain = m_Match.TurnCount;
                }

                opponentStamina = oppGain + oppBonus;
                playerStamina = playerGain + playerBonus;
            }
            m_Match.Opponent.RegainStamina(opponentStamina);
            m_Match.Player.RegainStamina(playerStamina);

            m_Match.Stamp.SetStamina(m_Match.Player.Stamina, m_Match.Opponent.Stamina);
        }

        protected virtual void GetNewSkills(Action callback)
        {

        }

        /// <summary>
        /// Round-end coroutine. Unless the round ended on a point victory, it plays round-end
        /// commentary, runs the IBRHack hook, heals weaknesses, clears stamina effects and puts
        /// both fighters back at their MatchInfo start positions. A point victory goes straight to
        /// MatchOver.
        /// </summary>
        protected virtual IEnumerator EndRound()
        {
            m_Director.ToggleDisableableObjects(true);

            PrefabSingleton<EffectManager>.Instance.ClearWorldEffects();            

            m_Hud.ToggleObjectives(false);
            m_Hud.BeginHealthDrains();
            PrefabSingleton<SFXManager>.Instance.EndRound(true);

            if (!m_Match.PointVictory)
            {
                m_Director.Commentary(CommType.EndRound, m_Match);
                m_Director.RoundEndAmbiance();
                MonoSingleton<CameraMan>.Instance.CageCam.Stop();

                IBRHack();

                m_PlayerAi.Fighter.ActiveEffects.HealAllWeaknesses();
                m_OpponentAi.Fighter.ActiveEffects.HealAllWeaknesses();
                m_Match.ClearStaminaEffects();

                m_PlayerAi.SetPosition(m_Info.PlayerPos);
                m_OpponentAi.SetPosition(m_Info.OpponentPos);

                yield return null;
            }
            else
            {
                MatchOver();
            }
        }

        protected virtual void IBRHack() { }

        /// <summary>
        /// Settles the match on points if no result has been set yet. A tie in health goes to the
        /// player because the comparison is &gt;=. It then ends the match.
        /// </summary>
        public virtual void MatchOver()
        {
            if (!m_Match.MatchOver)
            {
                if (m_Match.Player.Health >= m_Match.Opponent.Health)
                {
                    m_Match.SetResult(m_Match.Player, WinType.Points);
                }
                else
                {
                    m_Match.SetResult(m_Match.Opponent, WinType.Points);
                }
            }

            EndMatch();
        }

        /// <summary>
        /// Makes sure the ending sequence in EndMatch runs once, even when both GetResults and
        /// MatchOver reach it.
        /// </summary>
        private bool m_IsEnding = false;

        /// <summary>
        /// Stops timer audio and world effects on every call. The rest, including win time,
        /// commentary, HUD teardown and the win-method animation, runs only on the first call.
        /// Every branch leads to EndAnimations, either directly or as the director's animation
        /// callback.
        /// </summary>
        protected virtual void EndMatch()
        {
            PrefabSingleton<SFXManager>.Instance.StopTimerBeep();
            PrefabSingleton<EffectManager>.Instance.ClearWorldEffects();

            if (!m_IsEnding)
            {
                m_IsEnding = true;

                m_Match.WinTime = GetRoundTimeElapsed();

                m_Director.Commentary(CommType.MatchEnd, m_Match);

                if (m_Match.Location != GameLocation.Sparring)
                {
                    PrefabSingleton<AmbianceManager>.Instance.Descision();
                    PrefabSingleton<MusicMan>.Instance.FightCelebration();
                }

                m_Hud.HideSkills(true, true);
                m_Hud.InitialiseSkills(null, null, null, null, null);
                m_Hud.ToggleObjectives(false);
                m_Hud.ToggleAll(false);

                bool allow = Singleton<CombatInfo>.Instance.AllowMinigame();

                MonoSingleton<CameraMan>.Instance.CageCam.Stop();

                if (m_Match.Result.WinMethod == WinType.KO)
                {
                    m_Director.KOAnimation(EndAnimations);
                }
                else if (m_Match.Result.WinMethod == WinType.Submission)
                {
                    m_Director.SubmissionAnimation(EndAnimations);

                    if(allow)
                        m_Hud.Fx.PlayFxResult(m_Match.Result.WinMethod);

                    m_Director.AmbianceCheer(0);
                }
                else if (m_Match.Result.WinMethod == WinType.TKO)
                {
                    m_Director.TKOAnimation(EndAnimations);
                }
                else
                {
                    m_Director.AmbianceCheer(0);
                    EndAnimations();
                }
            }
        }

        /// <summary>
        /// Turns the turn count and the time left into a win time. Example: TurnCount 3 and 5 s
        /// left give elapsed 37.5 - 5 = 32.5. That is above zero, so the result is 3 * 37.5 - 37.5
        /// + 32.5 = 107.5.
        /// </summary>
        private float GetRoundTimeElapsed()
        {
            float timeLeft = m_TurnTimer.GetTimeLeft();
            float timeElapsed = 37.5f - timeLeft;

            float result = m_Match.TurnCount * 37.5f;

            if (timeElapsed > 0)
            {
                result -= 37.5f;
            }

            return result + timeElapsed;
        }

        /// <summary>
        /// Lets an IntroManager on this object offer skip outside sparring, then runs the
        /// director's end animations and moves to the summary. Both null checks guard against the
        /// component being destroyed while the animations play.
        /// </summary>
        private void EndAnimations()
        {
            if (this != null)
            {
                if (m_Match.Type != MatchType.Sparring)
                {
                    IntroManager manager = GetComponent<IntroManager>();
                    if(manager != null) manager.ToggleSkip(true);
                }

                StartCoroutine(m_Director.EndAnimations(() =>
                {
                    if (this != null)
                        StartCoroutine(ToSummary());
                }));
            }
        }

        /// <summary>
        /// After a short delay, clears the challenge and stops this component's coroutines and the
        /// voice manager's, then hands off to LeaveCombat. It is the last step of the match flow.
        /// </summary>
        public IEnumerator ToSummary()
        {
            yield return new WaitForSeconds(0.2f);

            MonoSingleton<Kimura>.Instance.ClearChallenge();

            m_Director.ToggleDisableableObjects(true);
            
            StopAllCoroutines();

            PrefabSingleton<VoiceManager>.Instance.StopAllCoroutines();
            PrefabSingleton<VoiceManager>.Instance.CleanUp();

            LeaveCombat();
        }

        protected virtual void LeaveCombat()
        {
            m_Director.PrepareSummary();
            m_Hud.LeaveCombat();
        }

        /// <summary>
        /// Asks the HUD to recheck which skills can still be chosen, given both trackers.
        /// </summary>
        protected void UpdateSkills()
        {
            m_Hud.CheckSkillAvailability(m_LeftTurn, m_RightTurn);
        }

        protected void UpdateHudStats()
        {
            m_Hud.UpdateInfoPanels(m_Match.Player.Health, m_LeftTurn, 
                m_Match.Opponent.Health, m_RightTurn);
        }

        protected void UpdateEffects()
        {
            m_Hud.UpdatePanelEffects(m_Match.Player.ActiveEffects, m_Match.Opponent.ActiveEffects);
        }

        /// <summary>
        /// Hides a side's stamina difference indicator only when it has no stamina effect and no
        /// overload left.
        /// </summary>
        protected void ClearStaminaEffects()
        {
            if (m_Match.Player.ActiveEffects.Stamina == 0 && m_Match.Player.ActiveEffects.Overload == 0)
            {
                m_Hud.PlayerProfile.ToggleStaminaDifference(false);
            }

            if (m_Match.Opponent.ActiveEffects.Stamina == 0 && m_Match.Opponent.ActiveEffects.Overload == 0)
            {
                m_Hud.OpponentProfile.ToggleStaminaDifference(false);
            }
        }

        /// <summary>
        /// Once both sides are locked, the HUD is told to finish the turn through OnTurnComplete,
        /// the same end the timer would reach.
        /// </summary>
        protected virtual void CheckLocks()
        {
            if (m_RightLock && m_LeftLock)
            {
                m_Hud.OnBothLocked(OnTurnComplete);
                m_Hud.PlayerProfile.OnFighterLocked();
            }
        }

        /// <summary>
        /// Both fighters must be ready before the between-round sequence starts.
        /// </summary>
        protected virtual void CheckIbrLocks()
        {
            if (m_OpponentIbrLock && m_PlayerIbrLock)
            {
                OnIBROver();
            }
        }

        /// <summary>
        /// Between-round sequence: hides the HUD and shows an advert, and two seconds later resets
        /// the fighters. When the advert is shown, OnIBRAdShown continues the chain.
        /// </summary>
        protected virtual void OnIBROver()
        {
            m_Hud.ToggleAll(false);

            m_Director.ShowAdvert(OnIBRAdShown, true);

            this.WaitFor(2f, () =>
            {
                m_Director.ResetFighters(CagePosition.None, false, true);
            });
        }

        /// <summary>
        /// Enables skip and snaps the referee back, then unloads the "animations/combat" assets and
        /// plays the post-sequence animations, which end in IBRComplete.
        /// </summary>
        void OnIBRAdShown()
        {
            m_Hud.ToggleSkipIbr(true);

            m_Controller.Referee.SnapToStart();

            Assets.UnloadAll(this, () =>
            {
                m_Director.PostIBRAnimations(IBRComplete);
            }, "animations/combat");
        }

        /// <summary>
        /// Reached either at the end of the sequence or through skip. It plays the remaining
        /// animations and then starts the next round.
        /// </summary>
        void IBRComplete()
        {
            m_Hud.ToggleSkipIbr(false);

            m_Director.IBRAnimations(() =>
            {
                StartRound();
                UpdateEffects();

                m_Hud.TogglePanels(true, true);
            });
        }

        void OnSkipIbr()
        {
            IBRComplete();
        }

        /// <summary>
        /// Builds both hands and passes them to the HUD: normal skills first, then special skills,
        /// with the callback last.
        /// </summary>
        protected void GetSkills(Action callback)
        {
            Tuple<List<Skill>, List<Skill>> player = GetHand(m_PlayerAi, m_Match.Opponent.ActiveEffects);
            Tuple<List<Skill>, List<Skill>> opponent = GetHand(m_OpponentAi, m_Match.Player.ActiveEffects);

            m_Hud.InitialiseSkills(player.A, opponent.A, player.B, opponent.B, callback);
            
        }

        /// <summary>
        /// Draws an AI's normal and special skills and applies the opposing fighter's weaknesses to
        /// them. Unless the AI draws in order, each list is then sorted. The returned tuple holds
        /// normal skills in A and special skills in B.
        /// </summary>
        protected Tuple<List<Skill>, List<Skill>> GetHand(CombatAi ai, ResultEffects oppEffects)
        {
            List<Skill> normal = new List<Skill>();
            List<Skill> special = new List<Skill>();

            normal = ai.GetSkills(false);
            special = ai.GetSkills(true);

            ai.ApplyWeakness(normal, oppEffects);
            ai.ApplyWeakness(special, oppEffects);

            if (ai.GetDraw() != DrawType.Ordered)
            {
                normal = Sort(normal);
                special = Sort(special);
            }

            return Tuple.Create(normal, special);
        }

        /// <summary>
        /// Sorts by the move's sort id, breaking ties by move id. Returns a new list.
        /// </summary>
        protected List<Skill> Sort(List<Skill> skills)
        {
            return skills.OrderBy(s => s.Move.GetSortId()).
                          ThenBy(obj => obj.Move.Id).
                          ToList();
        }

        /// <summary>
        /// Toggles a skill in or out of the player's tracker. It only works while the timer runs
        /// and the player has not locked. It then updates commentary, skill availability and the
        /// player panel.
        /// </summary>
        protected virtual void OnSkillSelected(CombatSkillItem skill)
        {
            if (m_TurnTimer.IsEnabled && !m_LeftLock)
            {
                if (skill.IsSelected)
                {
                    skill.ToggleSelected(false, true);
                    m_LeftTurn.RemoveItem(skill);
                }
                else
                {
                    skill.ToggleSelected(true, true);
                    m_LeftTurn.AddItem(skill);
                }

                m_Director.Commentary(CommType.MoveSelection, m_LeftTurn.MovesCount);
                UpdateSkills();
                m_Hud.UpdatePlayerPanel(m_Match.Player.Health, m_LeftTurn);
            }
        }

        /// <summary>
        /// Locks the player's choices for this turn and checks whether both sides are now locked.
        /// </summary>
        public virtual void OnLockPressed()
        {
            m_Director.Commentary(CommType.Lock, true);
            m_LeftLock = true;

            PrefabSingleton<SFXManager>.Instance.Lock();
            PrefabSingleton<SFXManager>.Instance.StopTimerBeep();

            CheckLocks();
        }

        /// <summary>
        /// Quit: stops the timer, sends analytics (story progress in story mode and a skip event
        /// every time) and cleans up audio. It then deactivates the controller and records a
        /// NoContest result with the opponent as winner.
        /// </summary>
        public virtual void OnQuitPressed()
        {
            m_TurnTimer.Toggle(false);

            if (m_Match.Location == GameLocation.Story)
            {
                FightNode curNode = Singleton<CombatInfo>.Instance.CurrentNode;
                if (curNode != null)
                {
                    Singleton<MMAFAnalytics>.Instance.StoryProgress(3,
                    curNode.Id, -1);
                }
                else
                {
                    Debug.LogError("Node was null sending analytics");
                }
            }


            Singleton<MMAFAnalytics>.Instance.FightSkipped(m_Match.Location.ToString());

            PrefabSingleton<CommentaryManager>.Instance.CleanUp();
            PrefabSingleton<VoiceManager>.Instance.CleanUp();
            PrefabSingleton<SFXManager>.Instance.CleanUp();
            if (m_Match.Type != MatchType.Sparring)
                PrefabSingleton<AmbianceManager>.Instance.CleanUp();
            PrefabSingleton<Audio>.Instance.PauseAll(true);

            m_Controller.SetActive(false);
            m_Match.SetResult(m_Match.Opponent, WinType.NoContest);
        }

        /// <summary>
        /// Player attacks and the opponent defends.
        /// </summary>
        protected void LeftAttack()
        {
            m_PlayerAi.SetState(Category.Offence);
            m_OpponentAi.SetState(Category.Defence);
        }

        protected void RightAttack()
        {
            m_PlayerAi.SetState(Category.Defence);
            m_OpponentAi.SetState(Category.Offence);
        }
    }

    /// <summary>
    /// Picks the CombatManager subclass for the current match type and adds it to this object,
    /// after the director has set up the screen.
    /// </summary>
    public class CombatTypeHandler : MonoBehaviour
    {
        public void Initialise(CombatFighterManager controller)
        {
            Singleton<CombatInfo>.Instance.Director.ScreenInitialise();

            MatchType type = Singleton<CombatInfo>.Instance.Match.Type;

            AddCombatManager(type).Initialise(controller);
        }

		/// <summary>
		/// One manager type per match type. Tutorial matches choose by tutorial stage, and any
		/// other type returns null.
		/// </summary>
		private CombatManager AddCombatManager(MatchType type)
		{
			switch (type) 
			{
				case MatchType.PvE: 
					return gameObject.AddComponent<PvECombatManager>();
                case MatchType.PvP:
                    return gameObject.AddComponent<PvPCombatManager>();
                case MatchType.EvE:
                    return gameObject.AddComponent<EvECombatManager>();
                case MatchType.Sparring:
                    return gameObject.AddComponent<SparringCombatManager>();
                case MatchType.Spectate:
                    return gameObject.AddComponent<SpectateCombatManager>();
                case MatchType.Tutorial:
                    return GetTutorialCombatManager();
                default:
                    return null;
            }
        }

        /// <summary>
        /// In a replay (tutorial complete), the stage is forced to ChooseDisciplines for sparring
        /// and to Complete otherwise. CreateFighter gets the intro manager, ChooseDisciplines the
        /// sparring manager, and every other stage (including Complete) the career manager.
        /// </summary>
        private CombatManager GetTutorialCombatManager()
        {
            TutorialStage stage = PrefabSingleton<TutorialManager>.Instance.GetStage();

            // Replay
            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                bool isSparring = Singleton<TrainingInfo>.Instance.IsSparring;
                stage = isSparring ? TutorialStage.ChooseDisciplines : TutorialStage.Complete;
            }

            // Training
            switch (stage)
            {
                case TutorialStage.CreateFighter:
                    return gameObject.AddComponent<TutorialIntroCombatManager>();
                case TutorialStage.ChooseDisciplines:
                    return gameObject.AddComponent<TutorialSparringCombatManager>();
                default:
                    return gameObject.AddComponent<TutorialCareerCombatManager>();
            }
        }
    }
}
