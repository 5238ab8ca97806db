/*
 * Plays out one combat exchange from a list of cruncher results and the card objects for both
 * sides, and only sets Complete back to true after all the animation and any KO or submission
 * minigame have finished. StartExchange pairs each result with its offence and defence card as an
 * ExchangeHolder, stacks the cards, then hands off to AnimateMoves. AnimateMoves works through
 * m_Holders from the front, one holder per pass: position transition, card collision, winner move,
 * camera, then optionally a minigame. The flags m_CardFinished, m_TransitionDone and HasMinigame,
 * plus the cage camera's Complete, decide when each pass may advance. m_KOed, set through the
 * KOAttempt callback, ends the loop early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Expects a CombatHud on the same GameObject, which Awake looks up, and an assigned
    /// m_KOMinigame prefab.
    /// </summary>
    public class ExchangeManager : MonoBehaviour
    {
        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers does not
        /// throw. KOAttempt carries the KO outcome and a callback that listeners must invoke to
        /// clear HasMinigame; until then AnimateMoves stays in its HasMinigame wait.
        /// </summary>
        public event Action<bool, CruncherResult, Action> KOAttempt = (arg1, arg2, arg3) => { };
        public event Action<bool, bool, int> Balloon = (arg1, arg2, arg3) => { };
        /// <summary>
        /// Raised from Collide after the first CollisionTime wait, once the holder's card values
        /// have been updated.
        /// </summary>
        public event Action<CruncherResult> Impact = (arg1) => { };

        /// <summary>
        /// Collide waits this long twice, so each card collision takes about 0.8 seconds.
        /// </summary>
        public const float CollisionTime = 0.40f;
        /// <summary>
        /// Duration of the stacking tweens in MoveToStart, and the pause after each restack in
        /// AnimateMoves.
        /// </summary>
        public const float StackUpTime = 0.4f;

        /// <summary>
        /// Scale lost per stack slot: the card at index 2 is tweened to 1 - 2 * 0.1 = 0.8 scale.
        /// </summary>
        private const float StackUpDelay = 0.10f;
        private const float StackUpPause = 0.5f;
        /// <summary>
        /// Used only when an exchange has no results, to hold the shake on screen.
        /// </summary>
        private const float ReadyTime = 1f;

        /// <summary>
        /// Prefab cloned by SpawnMinigame under the HUD's parent rect.
        /// </summary>
        [SerializeField]
        private GameObject m_KOMinigame;
        private CombatFighterManager m_Characters;
        private CageCam m_CageCam;
        private CombatHud m_Hud;

        /// <summary>
        /// Cards taking part in the exchange that have not been played yet. AnimateMoves rebuilds
        /// it, AnimateScene removes each card as it is played, and ToggleAllSkills hides or shows
        /// whatever remains during a KO.
        /// </summary>
        private List<GameObject> m_AllSkills;

        private CombatKoMinigame m_Minigame;

        /// <summary>
        /// Gates polled by AnimateMoves. m_TransitionDone is cleared while fighters change
        /// position, and m_CardFinished is cleared until Collide ends.
        /// </summary>
        private bool m_TransitionDone;
        private bool m_CardFinished;

        /// <summary>
        /// Set only by the callback handed to KOAttempt. When true, AnimateMoves stops and
        /// StartExchange skips resetting the camera and fighters.
        /// </summary>
        private bool m_KOed;

        /// <summary>
        /// Counts PollKoas attempts for the current minigame; next in PerformKOSub resets it to
        /// zero.
        /// </summary>
        private int m_KoasCount;

        /// <summary>
        /// Defence cards that matched no result's starting defence. They are still stacked behind
        /// the used defence cards and shown or hidden with them.
        /// </summary>
        private List<GameObject> m_Unused;
        /// <summary>
        /// Works as a queue: index 0 is always the exchange being played, and AnimateMoves removes
        /// it once that exchange is done.
        /// </summary>
        private List<ExchangeHolder> m_Holders;

        /// <summary>
        /// Set true by StartCameras before the KO camera move, and cleared only when a KOAttempt
        /// listener invokes its callback.
        /// </summary>
        public bool HasMinigame { get; private set; }
        /// <summary>
        /// False from the start of StartExchange until the exchange fully ends, so callers can poll
        /// it.
        /// </summary>
        public bool Complete { get; private set; }

        /// <summary>
        /// Caches the fighter controller, cage camera and HUD once. Starting with Complete true
        /// means no exchange is in progress.
        /// </summary>
        private void Awake()
        {
            Complete = true;
            HasMinigame = false;

            m_KOed = false;

            m_Characters = Singleton<CombatInfo>.Instance.Director.Controller;
            m_CageCam = MonoSingleton<CameraMan>.Instance.CageCam;
            m_Hud = GetComponent<CombatHud>();
        }

        /// <summary>
        /// Must run as a coroutine. Both object lists are returned offscreen at the end, whatever
        /// happened during the exchange.
        /// </summary>
        public IEnumerator StartExchange(List<GameObject> playerObj, List<GameObject> opponentObj, List<CruncherResult> results, CagePosition playerPos, CagePosition opponentPos)
        {
            m_Hud.Fx.ClearCombos();
            Complete = false;
            m_KOed = false;
            m_Unused = new List<GameObject>();
            m_Holders = new List<ExchangeHolder>();
            // No results: only the side with more cards shakes, and a tie shakes the opponent's
            // cards because the comparison is strict.
            if (results.Count == 0)
            {
                var shakes = playerObj.Count > opponentObj.Count ? playerObj : opponentObj;
                shakes.ForEach(s => s.Shake(60, ObjectShake.Type.All));
                yield return new WaitForSeconds(ReadyTime);
            }
            else
            {
                // The first result decides the attacking side for the whole exchange; every holder
                // uses the same offence and defence lists.
                var playerIsAttacking = results[0].PlayerIsOffence;
                m_Holders = GetHolders(playerIsAttacking ? playerObj : opponentObj, playerIsAttacking ? opponentObj : playerObj, results);
                // Must run before AnimateMoves, because it fills m_Unused, which StackUpCards
                // appends to the defence stack.
                var unselected = DisableUnusedDefence(playerIsAttacking ? opponentObj : playerObj, results);

                yield return StartCoroutine(AnimateMoves(playerIsAttacking, playerPos, opponentPos));
                // Defence cards that were picked are only removed after every move has played or
                // the loop stopped on a KO.
                unselected.ForEach(obj => obj.GetComponent<CombatSkillItem>().Vanish());

                PrefabSingleton<EffectManager>.Instance.StopSubmission();
            }

            // After a KO or a zero-health fighter, the camera and fighter positions are left where
            // the finishing move put them.
            if (!m_KOed && Singleton<CombatInfo>.Instance.Match.Player.Health > 0 && Singleton<CombatInfo>.Instance.Match.Opponent.Health > 0)
            {
                if (m_CageCam != null)
                {
                    if (results.Count > 0)
                    {
                        // The last result's player position is the final cage state after a full
                        // exchange.
                        m_CageCam.SetOuterCircle(results.Last().PlayerEffects.Position);
                    }
                    else
                    {
                        m_CageCam.SetOuterCircle(playerPos);
                    }
                }

                if (m_Characters != null && results.Count > 0)
                {
                    m_Characters.ResetFighterPositions(results.Last().PlayerEffects.Position, results.Last().OpponentEffects.Position);
                }
            }

            ResetToOffscreen(opponentObj);
            ResetToOffscreen(playerObj);

            // Holders are dropped, so later calls that read m_Holders[0] see an empty list rather
            // than stale results.
            m_Holders = new List<ExchangeHolder>();
            Complete = true;
        }

        /// <summary>
        /// Builds one holder per result, in result order. SetIndex keeps each holder's original
        /// position, because m_Holders later shrinks and PostKoas and PollKoas need that original
        /// index.
        /// </summary>
        private static List<ExchangeHolder> GetHolders(List<GameObject> offence, List<GameObject> defence, List<CruncherResult> results)
        {
            var holders = new List<ExchangeHolder>();
            for (int i = 0; i < results.Count; i++)
            {
                var holder = new ExchangeHolder(results[i]);
                holder.FindOffence(offence);
                holder.FindDefence(defence);
                holder.SetIndex(i);
                holders.Add(holder);
            }
            return holders;
        }

        /// <summary>
        /// Works out which defence cards the results start with. Each distinct starting skill is
        /// claimed by the first defence card with the same Id; that card stays on screen but can no
        /// longer be clicked. Every other card with a CombatSkillItem is toggled off and recorded
        /// in m_Unused. Returns the claimed cards.
        /// </summary>
        private List<GameObject> DisableUnusedDefence(List<GameObject> defence, List<CruncherResult> results)
        {
            var cardsMissing = new List<Skill>();
            for (int i = 0; i < results.Count; i++)
            {
                var tempSkill = results[i].StartDefence();
                // Duplicates are dropped here, so two results starting with the same skill claim
                // only one card.
                if (tempSkill != null && !cardsMissing.Contains(tempSkill))
                {
                    cardsMissing.Add(tempSkill);
                }
            }

            var selectedDefence = new List<GameObject>();
            for (int j = 0; j < defence.Count; j++)
            {
                var skillItem = defence[j].GetComponent<CombatSkillItem>();
                if (skillItem != null)
                {
                    var opponentSkill = skillItem.Skill;
                    var starting = cardsMissing.FindById(opponentSkill.Id);

                    if (starting != null)
                    {
                        // Removing the claimed skill means a second card with the same Id falls
                        // through to the unused branch. For example, starting skills {A} and
                        // defence cards A, A gives one selected card and one unused card.
                        cardsMissing.Remove(starting);
                        selectedDefence.Add(defence[j]);
                        skillItem.ToggleInteractable(false);
                    }
                    else
                    {
                        skillItem.Toggle(false);
                        m_Unused.Add(skillItem.gameObject);
                    }
                }
            }

            return selectedDefence;
        }

        /// <summary>
        /// Adds each holder's offence and defence card to m_AllSkills once, skipping nulls.
        /// </summary>
        private void AddToAll()
        {
            for (int i = 0; i < m_Holders.Count; i++)
            {
                if (m_Holders[i].Offence != null && !m_AllSkills.Contains(m_Holders[i].Offence))
                {
                    m_AllSkills.Add(m_Holders[i].Offence);
                }

                if (m_Holders[i].Defence != null && !m_AllSkills.Contains(m_Holders[i].Defence))
                {
                    m_AllSkills.Add(m_Holders[i].Defence);
                }
            }
        }

        /// <summary>
        /// Plays every holder in turn. The RemoveAt(0) and i-- pair keeps i at 0 on every pass, so
        /// the loop always works on the front holder and ends when the list is empty or a KO breaks
        /// it.
        /// </summary>
        private IEnumerator AnimateMoves(bool playerIsAttacking, CagePosition playerPos, CagePosition opponentPos)
        {
            m_AllSkills = new List<GameObject>();
            AddToAll();

            StackUpCards(m_Holders, playerIsAttacking);
            // Waits slightly longer than the stacking tween (0.6 seconds) before the first move
            // starts.
            float stackWait = StackUpTime + 0.2f;
            yield return new WaitForSeconds(stackWait);
            for (int i = 0; i < m_Holders.Count; i++)
            {
                m_Holders[0].UpdateCardValues(true);

                m_CardFinished = false;

                var defence = m_Holders[i].Defence;

                // With both fighters standing, AnimateScene does no transition, so the gate is
                // opened here in advance.
                if (playerPos == CagePosition.Standing && opponentPos == CagePosition.Standing)
                {
                    m_TransitionDone = true;
                }

                // The new positions are computed from the old ones before AnimateScene runs; they
                // become the starting positions for the next holder.
                var newPos = GetNewPosition(m_Holders[i], playerIsAttacking, playerPos, opponentPos);

                AnimateScene(playerIsAttacking, playerPos, opponentPos, defence, newPos);

                playerPos = newPos.A;
                opponentPos = newPos.B;

                // The waits are chained: the card collision, then the camera, then any position
                // transition, then any KO or submission minigame.
                while (!m_CardFinished)
                {
                    yield return null;
                }
                while (!m_CageCam.Complete)
                {
                    yield return null;
                }
                while (!m_TransitionDone)
                {
                    yield return null;
                }
                while (HasMinigame)
                {
                    yield return null;
                }
                if (!m_KOed && Singleton<CombatInfo>.Instance.Match.Player.Health > 0 && Singleton<CombatInfo>.Instance.Match.Opponent.Health > 0)
                {
                    // The defence card is removed only if no later holder still uses it.
                    if (!IsUsedAgain(false))
                    {
                        CombatSkillItem item = defence.GetComponent<CombatSkillItem>();

                        if (item != null)
                        {
                            item.Vanish(); 
                        }
                    }

                    m_Holders.RemoveAt(0);
                    i--;
                    // The remaining cards slide up one slot before the next holder plays.
                    if (m_Holders.Count > 0)
                    {
                        StackUpCards(m_Holders, playerIsAttacking);
                        yield return new WaitForSeconds(StackUpTime);
                    }
                }
                else
                {
                    // A KO or zero health ends the exchange, leaving the rest of the holders
                    // unplayed.
                    break;
                }
            }
        }

        /// <summary>
        /// Counts the holders that share the front holder's card, including the front holder
        /// itself, so more than one means a later exchange still needs that card. For example,
        /// defences X, Y, X give a count of 2 for X and return true.
        /// </summary>
        private bool IsUsedAgain(bool checkOffence)
        {
            if (!checkOffence)
            {
                return m_Holders.FindAll(h => h.Defence == m_Holders[0].Defence).Count > 1;

            }
            else
            {
                return m_Holders.FindAll(h => h.Offence == m_Holders[0].Offence).Count > 1;
            }
        }

        /// <summary>
        /// Runs when the camera reaches the winner after a KO-capable move. It stops the camera,
        /// hides the remaining cards, and plays the KO or submission camera paths before starting
        /// the minigame through next.
        /// </summary>
        private void PerformKOSub(ExchangeHolder holder, MoveWinnerInfo result)
        {
            var path = Singleton<CombatInfo>.Instance.Director.KOPathPrefix;

            m_CageCam.ToggleComplete(false);
            m_CageCam.Stop();

            ToggleAllSkills(false);

            var endSkill = holder.Result.EndOffence();
            var allow = Singleton<CombatInfo>.Instance.AllowMinigame();

            var isSubmission = endSkill.HasSecondary(SecondaryType.Submission);

            // The path suffix depends on who attacks: the player as offence gives names such as
            // the prefix plus "KO-Intro-Right".
            var side = holder.Result.PlayerIsOffence == true ? "-Right" : "-Left";

            // Marks the minigame as running, resets the poll counter, and decides how the outcome
            // will be produced.
            Action next = () =>
            {
                HasMinigame = true;
                m_KoasCount = 0;
                if (Singleton<CombatInfo>.Instance.Director != null)
                {
                    Singleton<CombatInfo>.Instance.Director.Commentary(CommType.MinigameStart, holder.Result);

                    CheckForKOSubResult(holder, allow);
                }
            };

            if (!Singleton<TrainingInfo>.Instance.IsSparring)
            {
                PrefabSingleton<AmbianceManager>.Instance.LargeCheer();
            }
            Singleton<CombatInfo>.Instance.Director.AmbianceCheer(1);

            // The KO chain is Begin path, then intro and heartbeat, then Intro path, then next and
            // the Minigame path. A submission skips straight to next with its own Begin path.
            if (!isSubmission)
            {
                m_Characters.KOBegin(holder.Result.PlayerIsOffence);

                Action action = () =>
                {
                    if (allow)
                    {
                        m_Characters.KOIntro(holder.Result.PlayerIsOffence);
                        PrefabSingleton<SFXManager>.Instance.KoHeartbeat();

                        Action endAction = () =>
                        {
                            // next runs before the Minigame camera path starts, so the minigame
                            // setup is not held back by that path.
                            next.AttemptInvoke();
                            MonoSingleton<CameraMan>.Instance.PlayPath(path + "KO-Minigame" + side, 0, 1f, null);

                        };
                        
                        MonoSingleton<CameraMan>.Instance.PlayPath(path + "KO-Intro" + side, 0, 1f, endAction);
                    }
                    else
                    {
                        // With minigames not allowed, OnMinigameComplete gets true, which leaves
                        // KOSuccess false and m_KOed false.
                        OnMinigameComplete(true, holder);
                    }
                };

                MonoSingleton<CameraMan>.Instance.PlayPath(path + "KO-Begin" + side, 0, 1f, action);

                return;
            }

            if (allow)
            {
                next.AttemptInvoke();
                PrefabSingleton<SFXManager>.Instance.KoHeartbeat();
                MonoSingleton<CameraMan>.Instance.PlayPath(path + "Submission-Begin" + side, 0, 1f, null);
            }
            else
            {
                OnMinigameComplete(true, holder);
            }
        }

        /// <summary>
        /// When the player's side is the one that can be KOed, the minigame from KOWithGame reports
        /// the outcome. Otherwise the outcome comes from an AI or a random roll in local matches,
        /// or from the server in PvP and spectate.
        /// </summary>
        private void CheckForKOSubResult(ExchangeHolder holder, bool allow)
        {
            if (allow)
            {
                KOWithGame(holder);
            }

            if (!holder.Result.PlayerEffects.KOAvailable)
            {
                if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP && Singleton<CombatInfo>.Instance.Match.Type != MatchType.Spectate)
                {
                    if (allow)
                    {

                        // A coin flip is the default, replaced by the answer of a ThoughtfulAi or
                        // CalculatingAi opponent when one is found.
                        bool success = Utilities.GetRandomBool();

                        var manObj = GameObject.Find("CombatManager");

                        if (manObj != null)
                        {
                            var combo = manObj.GetComponent<CombatManager>();

                            if (combo != null)
                            {
                                var expertAi = combo.OpponentAi as ThoughtfulAi;
                                if (expertAi != null)
                                {
                                    success = expertAi.IsKoed();
                                }
                                else
                                {
                                    var calcuAi = combo.OpponentAi as CalculatingAi;

                                    if (calcuAi != null)
                                    {
                                        success = calcuAi.IsKoed();
                                    }
                                }
                            }
                        }

                        // The delay mimics the opponent playing the minigame. If GetTime returns
                        // 6, time is 7.5; a success arrives at a random moment between 2.5 and
                        // 6.75 seconds, and a failure at 7.5 seconds.
                        var time = CombatKoMinigame.GetTime
                        (
                             Singleton<CombatInfo>.Instance.Match.Opponent.GetHealthMissing()
                        ) + 1.5f;

                        var sendTime = time;

                        if (success)
                        {
                            sendTime = Utilities.GetRandom(2.5f, time * 0.9f);
                        }

                        this.WaitFor(sendTime, () =>
                        {
                            OnMinigameComplete(success, holder);
                        });
                    }
                    else
                    {
                        OnMinigameComplete(true, holder);
                    }
                }
                else
                {
                    // In PvP and spectate the outcome is polled from the server under the local
                    // challenge's FighterId.
                    PollKoas(success =>
                    {
                        OnMinigameComplete(success, holder);
                    }, MonoSingleton<Kimura>.Instance.Challenge.Message.FighterId);
                }
            }
        }

        /// <summary>
        /// If the player's side can be KOed, the attribute FX plays and then an interactive
        /// minigame is spawned whose result goes through callback. Otherwise, after 1.5 seconds, a
        /// minigame is spawned without a callback, which Initialise receives as non-interactive.
        /// </summary>
        private void KOWithGame(ExchangeHolder holder)
        {
            Action<bool> callback = success =>
            {
                OnMinigameComplete(success, holder);
            };

            if (holder.Result.PlayerEffects.KOAvailable)
            {
                var skill = holder.Result.EndOffence();
                m_Hud.Fx.PlayFxForMinigame(skill.Secondary.Attribute, () => OnKoFxComplete(holder, callback));
            }
            else
            {
                this.WaitFor(1.5f, () => OnKoFxComplete(holder));
            }
        }

        private void OnKoFxComplete(ExchangeHolder holder, Action<bool> callback = null)
        {
            var endSkill = holder.Result.EndOffence();

            var type = endSkill.Secondary.Attribute;

            var match = Singleton<CombatInfo>.Instance.Match;
            if (match != null)
            {
                if (match.Type != MatchType.Spectate)
                {
                    // Spawn local KO minigame
                    var health = Singleton<CombatInfo>.Instance.Match.Player.GetHealthMissing();
                    // In PvP the local result is wrapped so it is posted to the server before the
                    // original callback runs.
                    if (match.Type == MatchType.PvP && callback != null)
                    {
                        var originalCallback = callback;
                        callback = result =>
                        {
                            PostKoas(result, originalCallback, match);
                        };
                    }
                    SpawnMinigame(health, type, callback);
                }
                else
                {
                    // Spawn remote KO minigame
                    var oppHealth = Singleton<CombatInfo>.Instance.Match.Opponent.GetHealthMissing();
                    // Spectators see the opponent's minigame, sized by the opponent's missing
                    // health, with no callback; the real outcome comes from polling the opponent
                    // fighter's result.
                    SpawnMinigame(oppHealth, type, null);
                    PollKoas(callback, MonoSingleton<Kimura>.Instance.Challenge.Message.OpponentFighterId);
                }
            }
            else
            {
                // With no match, the attempt counts as a success.
                callback.AttemptInvoke(true);
            }
        }

        /// <summary>
        /// The third Initialise argument is true only when a callback exists, matching the
        /// interactive and display-only cases above.
        /// </summary>
        private void SpawnMinigame(float healthMissing, SecondaryType type, Action<bool> callback)
        {
            m_Minigame = Utilities.Clone<CombatKoMinigame>(m_KOMinigame, m_Hud.transform.parent.ToRect());
            m_Minigame.Complete += callback;

            m_Minigame.Initialise(healthMissing, type, callback != null);
        }

        public void DestroyMinigame()
        {
            if (m_Minigame != null)
            {
                Destroy(m_Minigame.gameObject);
            }
        }

        /// <summary>
        /// Every caller in this file passes the outcome with success meaning the KO failed, so
        /// KOSuccess is the inverse of success for whichever side could be KOed. The callback
        /// passed through KOAttempt clears HasMinigame and stores m_KOed; AnimateMoves only
        /// continues once a listener calls it.
        /// </summary>
        private void OnMinigameComplete(bool success, ExchangeHolder holder)
        {
            PrefabSingleton<SFXManager>.Instance.StopKoHeartbeat();
            if (holder.Result.PlayerEffects.KOAvailable)
            {
                holder.Result.PlayerEffects.KOSuccess = !success;
            }
            if (holder.Result.OpponentEffects.KOAvailable)
            {
                holder.Result.OpponentEffects.KOSuccess = !success;

                if (holder.Result.OpponentEffects.KOSuccess)
                {
                    m_Hud.RefreshObjectives();
                }
            }

            Action callback = () =>
            {
                HasMinigame = false;
                m_KOed = !success;
            };

            PrefabSingleton<EffectManager>.Instance.StopSubmission();
            if (Singleton<CombatInfo>.Instance.Director != null)
            {
                Singleton<CombatInfo>.Instance.Director.AmbianceCheer(0);
                
                KOAttempt(success, holder.Result, callback);
                
                // Cards come back only when the KO failed; after a KO they stay hidden.
                ToggleAllSkills(success);
                m_CageCam.ToggleComplete(true);
            }

            if (m_Minigame != null && m_Minigame.gameObject != null)
            {
                m_Minigame.Destroy();
            }
        }

        /// <summary>
        /// Sends the local result keyed by the holder's original index, the round count and the
        /// turn count. On failure it retries with no limit while this component is alive, since
        /// Unity's overloaded equality makes a destroyed object compare equal to null, and while
        /// the match exists.
        /// </summary>
        private void PostKoas(bool result, Action<bool> callback, Match match)
        {
            MonoSingleton<Kimura>.Instance.PostKoas(m_Holders[0].Index, match.Rounds.Count, match.TurnCount, result, () =>
            {
                callback.AttemptInvoke(result);
            }, () =>
            {
                if (this != null && match != null)
                {
                    PostKoas(result, callback, match);
                }
            });
        }

        /// <summary>
        /// Polls for a remote KO result, calling itself again on each failure. If the match is over
        /// it reports false. If there is no match it does nothing.
        /// </summary>
        private void PollKoas(Action<bool> callback, string fighterId)
        {
            m_KoasCount++;
            // The 100th call fails this check and takes the timeout branch, so at most 99 polls
            // are sent per minigame.
            if (m_KoasCount < 100)
            {
                var match = Singleton<CombatInfo>.Instance.Match;
                if (match != null)
                {
                    if (!match.MatchOver)
                    {
                        MonoSingleton<Kimura>.Instance.PollKoas(fighterId, m_Holders[0].Index, match.Rounds.Count, match.TurnCount, callback, () =>
                        {
                            PollKoas(callback, fighterId);
                        });
                    }
                    else
                    {
                        callback.AttemptInvoke(false);
                    }
                }
            }
            else
            {
                var manObj = GameObject.Find("CombatManager");

                if (manObj != null)
                {
                    var man = manObj.GetComponent<PvPCombatManager>();
                    if (man != null)
                    {
                        // Without a PvPCombatManager on the CombatManager object, the HUD quits
                        // the fight at once.
                        man.TimeOut();
                    }
                    else
                    {
                        m_Hud.FastQuit();
                    }
                }
            }
        }

        /// <summary>
        /// Collects distinct offence cards and distinct non-avatar defence cards in holder order,
        /// then places unused defence cards behind them so they take the highest slots. Returns the
        /// taller stack's count.
        /// </summary>
        private int StackUpCards(List<ExchangeHolder> holders, bool playerIsAttacking)
        {
            var offence = new List<GameObject>();
            var defence = new List<GameObject>();

            for (int i = 0; i < holders.Count; i++)
            {
                if (holders[i].Offence != null && !offence.Contains(holders[i].Offence))
                {
                    offence.Add(holders[i].Offence);
                }

                if (holders[i].Defence != null && !IsAvatar(holders[i].Defence) && !defence.Contains(holders[i].Defence))
                {
                    defence.Add(holders[i].Defence);
                }
            }
            defence.AddRange(m_Unused);

            BeginMove(offence, playerIsAttacking);
            // The player's cards always land on the left: when the player attacks, offence gets
            // true and defence gets false.
            BeginMove(defence, !playerIsAttacking);

            return Mathf.Max(offence.Count, defence.Count);
        }

        private void BeginMove(List<GameObject> obj, bool playerIsAttacking)
        {
            for (int i = 0; i < obj.Count; i++)
            {
                MoveToStart(obj[i], i, playerIsAttacking, StackUpTime);
            }
        }

        /// <summary>
        /// Avatars stay where they are. Cards are reparented to their exchange slot, then tweened
        /// to the slot's anchor and scale and shown again.
        /// </summary>
        private void MoveToStart(GameObject item, int index, bool playerIsAttacking, float time)
        {
            //Is our item an Avatar?
            if (!IsAvatar(item))
            {
                item.GetComponent<CombatObject>().ParentToExchange(index);
                Vector3 vecStartPos = GetStartPos(index, playerIsAttacking);

                TweenExtensions.Create<MoveTween>(item, time, EaseType.QuadInOut).Initialise(vecStartPos, MoveType.Anchor);
                TweenExtensions.Create<ScaleTween>(item, time).Initialise((1f - index * StackUpDelay));

                var itemCombat = item.GetComponent<CombatSkillItem>();
                if (itemCombat != null)
                {
                    itemCombat.StopFxWeakness();
                    itemCombat.Appear();
                }
            }
        }

        /// <summary>
        /// Cards fan out and upward by slot. Index 2 on the left gives x = -(450 + 32) = -482 and y
        /// = 150.
        /// </summary>
        private static Vector3 GetStartPos(int index, bool left)
        {
            var x = (left ? -1 : 1) * (450 + index * 16);
            var y = (index * 60) + 30;

            return new Vector3(x, y, 0);
        }

        /// <summary>
        /// Always plays m_Holders[0]. When both fighters are on the ground, it first moves them to
        /// the new positions with a sweep and/or a transition, then runs Collide. If either fighter
        /// is standing, Collide runs at once. Played cards leave m_AllSkills so ToggleAllSkills no
        /// longer touches them.
        /// </summary>
        private void AnimateScene(bool leftAttacking, CagePosition leftPos, CagePosition rightPos, GameObject target, Tuple<CagePosition, CagePosition> newPos)
        {
            var holder = m_Holders[0];

            if (m_Characters != null)
            {
                if (holder.Offence != null)
                {
                    m_AllSkills.Remove(holder.Offence);
                }

                if (target != null)
                {
                    m_AllSkills.Remove(target);
                }

                Action collide = () =>
                    StartCoroutine(Collide(holder: holder, leftAttacking: leftAttacking, target: target, callback: () => PlayWinnerAnim(holder)));

                // Keeps AnimateMoves waiting on m_CageCam.Complete until the camera work for this
                // move sets it again.
                m_CageCam.ToggleComplete(false);

                if (leftPos != CagePosition.Standing && rightPos != CagePosition.Standing)
                {
                    if (leftPos == newPos.A && rightPos == newPos.B)
                    {
                        collide.AttemptInvoke();
                    }
                    else
                    {
                        m_TransitionDone = false;
                        var endPos = newPos.A;

                        // Moving between top and bottom needs a sweep first. The swaps table gives
                        // the position the left fighter holds after that sweep.
                        if (leftPos.IsTop() != endPos.IsTop())
                        {
                            var swaps = new Dictionary<CagePosition, CagePosition>
                            {
                                {CagePosition.FullGuardBottom, CagePosition.SideMountTop},
                                {CagePosition.HalfGuardBottom, CagePosition.FullMountTop},
                                {CagePosition.SideMountBottom, CagePosition.BackMountTop},
                                {CagePosition.FullMountBottom, CagePosition.FullGuardTop},
                                {CagePosition.BackMountBottom, CagePosition.HalfGuardTop},

                                {CagePosition.FullGuardTop, CagePosition.SideMountBottom},
                                {CagePosition.HalfGuardTop, CagePosition.FullMountBottom},
                                {CagePosition.SideMountTop, CagePosition.BackMountBottom},
                                {CagePosition.FullMountTop, CagePosition.FullGuardBottom},
                                {CagePosition.BackMountTop, CagePosition.HalfGuardBottom},
                            };

                            var posOne = leftPos;
                            var posTwo = swaps[leftPos];
                            // The sum of the enum values of the start and post-sweep positions is
                            // the sweep id passed to Sweep.
                            var sweepId = (int)posOne + (int)posTwo;

                            leftPos = posTwo;
                            var leftIndex = (int)leftPos;

                            var endIndex = (int)endPos;
                            // For example, from FullGuardBottom the sweep lands on SideMountTop.
                            // If endPos is also SideMountTop, SweepAndCollide handles it;
                            // otherwise Transition continues from SideMountTop to endPos.
                            if (leftIndex != endIndex)
                            {
                                m_Characters.Sweep(posOne, sweepId, () =>
                                    m_Characters.Transition(leftIndex, (int)endPos, () => collide.AttemptInvoke()));
                            }
                            else
                            {
                                m_Characters.SweepAndCollide(posOne, sweepId, () => collide.AttemptInvoke());
                            }
                        }
                        else if (leftPos != endPos)
                        {
                            m_Characters.Transition((int)leftPos, (int)endPos, () => collide.AttemptInvoke());
                        }
                        else
                        {
                            collide.AttemptInvoke();
                        }
                    }
                }
                else
                {
                    StartCoroutine(Collide(holder: holder, leftAttacking: leftAttacking, target: target, callback: () => PlayWinnerAnim(holder)));
                }
            }
        }

        /// <summary>
        /// Called back by PerformMove with a duration. If the side that could be KOed already has
        /// zero health, the minigame is skipped and the camera only frames the winner. Otherwise
        /// HasMinigame is raised before the camera move, so AnimateMoves waits, and PerformKOSub
        /// runs when that move ends.
        /// </summary>
        private void StartCameras(ExchangeHolder holder, MoveWinnerInfo result, float time)
        {
            bool stopSub = false;
            if (holder.Result.KOAvailable())
            {
                if (holder.Result.PlayerEffects.KOAvailable)
                {
                    if (Singleton<CombatInfo>.Instance.Match.Player.Health <= 0)
                    {
                        stopSub = true;
                    }
                }
                else if (holder.Result.OpponentEffects.KOAvailable)
                {
                    if (Singleton<CombatInfo>.Instance.Match.Opponent.Health <= 0)
                    {
                        stopSub = true;
                    }
                }
            }
            if (!holder.Result.KOAvailable() || stopSub)
            {
                PrefabSingleton<EffectManager>.Instance.StopSubmission();
                m_CageCam.SetInnerCircle(result.Winner, time);
            }
            else if (holder.Result.KOAvailable())
            {
                HasMinigame = true;
                m_CageCam.SetInnerCircle(result.Winner, time, () => PerformKOSub(holder,result));
            }
        }

        /// <summary>
        /// Works on a clone, so adding m_Unused does not change m_AllSkills.
        /// </summary>
        private void ToggleAllSkills(bool toggle)
        {
            var all = m_AllSkills.Clone();
            all.AddRange(m_Unused);

            for (int i = 0; i < all.Count; i++)
            {
                var item = all[i].GetComponent<CombatSkillItem>();
                if (item != null)
                {
                    if (!toggle)
                    {
                        item.Vanish();
                    }
                    else
                    {
                        item.Appear();
                    }
                }
            }
        }

        /// <summary>
        /// On the ground, the winner takes its move's position and the other fighter takes the
        /// flipped one; A is always the player. When standing, positions change only if the
        /// winner's skill has an active Takedown or Standup, in which case they are taken from the
        /// result's effects.
        /// </summary>
        private Tuple<CagePosition, CagePosition> GetNewPosition(ExchangeHolder holder, bool leftAttacking, CagePosition leftPos, CagePosition rightPos)
        {
            var result = GetWinningSkill(holder);

            if (leftPos != CagePosition.Standing && rightPos != CagePosition.Standing)
            {
                var newPos = result.Winner.Move.Position;

                if (result.PlayerHasWon)
                {
                    return Tuple.Create(newPos, newPos.FlipPosition());
                }
                else
                {
                    return Tuple.Create(newPos.FlipPosition(), newPos);
                }
            }
            else
            {
                if (result.Winner.HasActiveSecondary(SecondaryType.Takedown) || result.Winner.HasActiveSecondary(SecondaryType.Standup))
                {
                    return Tuple.Create(holder.Result.PlayerEffects.Position, holder.Result.OpponentEffects.Position);
                }
                else
                {
                    return Tuple.Create(leftPos, rightPos);
                }
            }
        }

        /// <summary>
        /// Any defence damage means the offence side won; otherwise offence damage, or zero defence
        /// damage, means the defence side won. For example, with the player on offence, defence
        /// damage 5 makes the player win with PlayerEndSkill, and both damages at 0 makes the
        /// opponent win. Winner stays null if that end skill is missing.
        /// </summary>
        private MoveWinnerInfo GetWinningSkill(ExchangeHolder holder)
        {
            var playerSkill = holder.Result.PlayerEndSkill;
            var opponentSkill = holder.Result.OpponentEndSkill;

            bool playerWillWin = false;
            Skill winner = null;
            if (holder.Result.GetDefenseDamage() > 0)
            {
                playerWillWin = holder.PlayerIsOffence;
            }
            else if (holder.Result.GetOffenseDamage() > 0 || holder.Result.GetDefenseDamage() == 0)
            {
                playerWillWin = !holder.PlayerIsOffence;
            }

            if (playerWillWin)
            {
                if (playerSkill != null)
                {
                    winner = (playerSkill).Skill;
                }
            }
            else if (!playerWillWin)
            {
                if (opponentSkill != null)
                {
                    winner = (opponentSkill).Skill;
                }
            }
            else
            {
                Debug.Log("Find winner fail");
            }

            return new MoveWinnerInfo(holder.PlayerIsOffence, winner, playerWillWin);
        }

        private void PlayWinnerAnim(ExchangeHolder holder)
        {
            var result = GetWinningSkill(holder);
            m_TransitionDone = true;

            Singleton<CombatInfo>.Instance.Director.DamageAmbiance(holder.Result.Reduction);
            Singleton<CombatInfo>.Instance.Director.Commentary(CommType.AnimationStarted, holder.Result);

            // Tells the fighters whether this is the final holder of the exchange.
            m_Characters.LastMove = m_Holders.Count == 1;

            m_Characters.PerformMove(result.Winner, holder.Result.EndOffence(), result.PlayerHasWon, holder.Result.Reduction, holder.Result.EndDefence(), time => StartCameras(holder, result, time));
        }

        /// <summary>
        /// The callback, PlayWinnerAnim, fires right after the first CollisionTime wait, so the
        /// fighter move overlaps the card's winner animation. The winning card is the offence card
        /// only when the winner's move category is Offence.
        /// </summary>
        private IEnumerator Collide(ExchangeHolder holder, bool leftAttacking, GameObject target, Action callback=null)
        {
            m_CardFinished = false;
            ExchangeAnimations.Basic(holder.Offence, target, leftAttacking, CollisionTime);
            yield return new WaitForSeconds(CollisionTime);

            callback.AttemptInvoke();

            var result = GetWinningSkill(holder);
            holder.UpdateCardValues(false);

            Impact(holder.Result);
            Singleton<CombatInfo>.Instance.Director.Commentary(CommType.Impact, holder.Result);
            Singleton<CombatInfo>.Instance.Director.Commentary(CommType.General, Singleton<CombatInfo>.Instance.Match);

            var winner = result.Winner.Move.Category == Category.Offence ? holder.Offence : target;
            var loser = result.Winner.Move.Category == Category.Offence ? target : holder.Offence;

            ExchangeAnimations.Winner(winner, loser, result.PlayerHasWon, CollisionTime);

            // Shows the reduction on the winner's side by default; any offence damage overrides it
            // and is always shown on the offence side.
            var value = holder.Result.Reduction;
            var isOffence = winner == holder.Offence;

            if (holder.Result.GetOffenseDamage() > 0)
            {
                value = holder.Result.GetOffenseDamage();
                isOffence = true;
            }
            m_Hud.Fx.PlayDamageFx(isOffence, result.PlayerHasWon, value);


            yield return new WaitForSeconds(CollisionTime);
            m_Hud.Fx.PlayFxForTurn(holder, result);

            // Cards are cleaned up before m_CardFinished is set, so they are already gone when
            // AnimateMoves moves on.
            CleanUpImpactCards();

            m_CardFinished = true;
        }

        /// <summary>
        /// Returns every non-avatar object to its original parent and sends it offscreen.
        /// </summary>
        private static void ResetToOffscreen(List<GameObject> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (!IsAvatar(list[i]))
                {
                    CombatObject com = list[i].GetComponent<CombatObject>();
                    com.ParentToOriginal();
                    com.MoveToOffscreen(true);
                }
            }
        }
        /// <summary>
        /// Objects whose name contains "Profile" count as avatars. They are never stacked, moved or
        /// reset offscreen.
        /// </summary>
        public static bool IsAvatar(GameObject go)
        {
            return go.name.Contains("Profile");
        }

        /// <summary>
        /// Removes the front holder's offence and defence cards unless a later holder still uses
        /// them.
        /// </summary>
        private void CleanUpImpactCards()
        {
            var holder = m_Holders[0];

            var offence = holder.Offence.GetComponent<CombatSkillItem>();

            if (offence != null && !IsUsedAgain(true))
            {
                offence.Vanish();
            }

            var defence = holder.Defence.GetComponent<CombatSkillItem>();

            if (defence != null && !IsUsedAgain(false))
            {
                defence.Vanish();
            }

        }
    }
}
