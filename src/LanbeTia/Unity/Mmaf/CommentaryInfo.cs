/// <summary>
/// CommentaryInfo
/// </summary>
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// One commentary entry, made of its commentators, a file name, a trigger type and a list of
    /// conditions.
    /// </summary>
    [System.Serializable]
    public class CommentaryInfo : GameData
    {
        #region Serialise Fields
        [SerializeField]
        private List<Commentator> m_Commentators;

        [SerializeField]
        private string m_FileName;

        [SerializeField]
        private CommType m_Type;

        [SerializeField]
        private List<CommentaryCondition> m_Conditions;
        #endregion

        #region accessor
        public List<Commentator> Commentator
        {
            get { return m_Commentators; }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public CommType Type
        {
            get { return m_Type; }
        }

        public List<CommentaryCondition> Conditions
        {
            get { return m_Conditions; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// The event payload arrives as an object, and the case for this entry's trigger type casts
        /// it to what that trigger expects: CruncherResult, Match, float, Tuple&lt;float, int&gt;,
        /// int or bool. A payload of the wrong kind returns false. For example, a StartTurn entry
        /// with conditions [TurnCount, PlayerStamina] called with a Match passes only if both
        /// comparisons pass. Called with a CruncherResult, the same entry returns false at once.
        /// </summary>
        public bool CheckConditions(object obj)
        {
            switch (m_Type)
            {
                case CommType.AnimationStarted:
                    return CheckAnimStarted(obj);

                case CommType.Impact:
                    return CheckImpact(obj);

                case CommType.StartTurn:
                    return CheckStartTurn(obj);

                case CommType.EndTurn:
                    return CheckEndTurn(obj);

                case CommType.TurnTimer:
                    return CheckTurnTimer(obj);

                case CommType.MoveSelection:
                    return CheckMoveSelection(obj);

                case CommType.Lock:
                    return CheckLock(obj);

                case CommType.RingGirl:
                    return CheckRingGirl(obj);

                case CommType.EndRound:
                    return CheckEndRound(obj);

                case CommType.StartRound:
                    return CheckStartRound(obj);

                case CommType.MatchEnd:
                    return CheckMatchEnd(obj);

                case CommType.General:
                    return CheckGeneral();

                case CommType.RoundTimer:
                    return CheckRoundTimer(obj);

                case CommType.MinigameStart:
                    return CheckMinigameStart(obj);

                case CommType.MinigameEnd:
                    return CheckMinigameEnd(obj);

                // Trigger types not listed here never match.
                default:
                    return false;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// every condition has to pass for the commentary to be used
        /// </summary>
        private bool CheckCondition(CommType type, System.Func<int, bool> check)
        {
            // Each helper passes its own trigger type, so this check agrees with the switch in
            // CheckConditions. A mismatch returns false before any condition is evaluated.
            if (m_Type != type)
            {
                return false;
            }

            // An empty condition list skips the loop and returns true, so such an entry fires for
            // every payload of the right kind. The loop stops at the first failing condition: with
            // [passes, fails, X], X is never checked.
            for (int i = 0; i < m_Conditions.Count; i++)
            {
                if (!check(i))
                {
                    return false;
                }
            }

            return true;
        }

        private bool CheckAnimStarted(object obj)
        {
            CruncherResult result = obj as CruncherResult;
            if (result == null)
            {
                return false;
            }

            return CheckCondition(CommType.AnimationStarted, index =>
            {
                // A null end skill fails each condition. With zero conditions the lambda never
                // runs, so the entry still passes.
                if (result.PlayerEndSkill == null)
                {
                    return false;
                }

                CommentaryCondition condition = m_Conditions[index];
                // A condition kind not handled for this trigger falls to default and returns
                // false, which makes the whole entry fail.
                switch (condition.Type)
                {
                    case CommCondition.Tag:
                        return condition.CompareTag(result.PlayerEndSkill.Skill.MoveInfo.Tags);

                    case CommCondition.Secondary:
                        return condition.CompareSecondary(result.PlayerEndSkill.Skill.Secondary.Attribute);

                    case CommCondition.CagePosition:
                        return condition.CompareCagePos(result.PlayerEndSkill.Skill.Move.Position);

                    case CommCondition.Offense:
                        return condition.CompareBool(result.PlayerIsOffence);

                    default:
                        return false;
                }
            });
        }

        private bool CheckImpact(object obj)
        {
            CruncherResult result = obj as CruncherResult;
            if (result == null)
            {
                return false;
            }

            return CheckCondition(CommType.Impact, index =>
            {
                if (result.PlayerEndSkill == null)
                {
                    return false;
                }

                CommentaryCondition condition = m_Conditions[index];
                Skill skill = result.PlayerEndSkill.Skill;
                switch (condition.Type)
                {
                    case CommCondition.Tag:
                        return condition.CompareTag(skill.MoveInfo.Tags);

                    case CommCondition.Secondary:
                        return condition.CompareSecondary(skill.Secondary.Attribute);

                    case CommCondition.SecondaryTriggered:
                        // The && short-circuits, so the secondary is compared only while the
                        // skill's effect is active.
                        return skill.EffectActive && condition.CompareSecondary(skill.Secondary.Attribute);

                    case CommCondition.DamageDone:
                        // The compared value depends on side. When the player is not on offence, 0
                        // is compared instead of the skill's BaseValue.
                        return condition.CompareValue(result.PlayerIsOffence ? skill.BaseValue : 0);

                    case CommCondition.DamageBlocked:
                        // Reduction counts only when the player is defending. On offence, 0 is
                        // compared.
                        return condition.CompareValue(!result.PlayerIsOffence ? result.Reduction : 0);

                    case CommCondition.DamageDealt:
                        // DamageDealt and DamageTaken read the same GetDefenseDamage value, split
                        // by side. Whichever one does not apply sees 0.
                        return condition.CompareValue(result.PlayerIsOffence ? result.GetDefenseDamage() : 0);

                    case CommCondition.DamageTaken:
                        return condition.CompareValue(!result.PlayerIsOffence ? result.GetDefenseDamage() : 0);

                    case CommCondition.StaminaUsed:
                        return condition.CompareValue(skill.Stamina);

                    case CommCondition.CagePosition:
                        return condition.CompareCagePos(skill.Move.Position);

                    case CommCondition.Offense:
                        return condition.CompareBool(result.PlayerIsOffence);

                    default:
                        return false;
                }
            });
        }

        private bool CheckStartTurn(object obj)
        {
            Match match = obj as Match;
            if (match == null)
            {
                return false;
            }

            return CheckCondition(CommType.StartTurn, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                switch (condition.Type)
                {
                    case CommCondition.TurnCount:
                        return condition.CompareValue(match.TurnCount);

                    case CommCondition.CagePosition:
                        // When GetLastTurn returns null, this condition fails instead of reading a
                        // position.
                        TurnStamp lastTurn = match.Stamp.GetLastTurn();
                        return lastTurn != null && condition.CompareCagePos(lastTurn.GetFinalPosition());

                    case CommCondition.PlayerStamina:
                        return condition.CompareValue(match.Player.Stamina);

                    case CommCondition.OpponentStamina:
                        return condition.CompareValue(match.Opponent.Stamina);

                    case CommCondition.PlayerHealth:
                        return condition.CompareValue(match.Player.Health);

                    case CommCondition.OpponentHealth:
                        return condition.CompareValue(match.Opponent.Health);

                    case CommCondition.Weakness:
                        // Only the player's weaknesses are checked, not the opponent's.
                        return condition.CompareBodyParts(match.Player.ActiveEffects.GetWeaknesses());

                    case CommCondition.RoundCount:
                        // This counts the entries in match.Rounds, which differs from
                        // match.RoundCount used for LastRound.
                        return condition.CompareValue(match.Rounds.Count);

                    default:
                        return false;
                }
            });
        }

        private bool CheckEndTurn(object obj)
        {
            Match match = obj as Match;
            if (match == null)
            {
                return false;
            }

            return CheckCondition(CommType.EndTurn, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                switch (condition.Type)
                {
                    case CommCondition.DamageDealt:
                        // Every EndTurn condition except TurnCount reads the last turn stamp from
                        // the match.
                        return condition.CompareValue(match.Stamp.GetLastTurn().DamageDealt());

                    case CommCondition.MovesUsed:
                        return condition.CompareValue(match.Stamp.GetLastTurn().MovesUsed());

                    case CommCondition.CagePosition:
                        return condition.CompareCagePos(match.Stamp.GetLastTurn().GetFinalPosition());

                    case CommCondition.TurnCount:
                        return condition.CompareValue(match.TurnCount);

                    default:
                        return false;
                }
            });
        }

        private bool CheckMinigameStart(object obj)
        {
            CruncherResult result = obj as CruncherResult;
            if (result == null)
            {
                return false;
            }

            return CheckCondition(CommType.MinigameStart, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                if (condition.Type == CommCondition.IsSubmission)
                {
                    // This is true when the ending offence skill has the Submission secondary.
                    Skill offence = result.EndOffence();
                    return condition.CompareBool(offence.HasSecondary(SecondaryType.Submission));
                }

                return false;
            });
        }

        private bool CheckMinigameEnd(object obj)
        {
            CruncherResult result = obj as CruncherResult;
            if (result == null)
            {
                return false;
            }

            return CheckCondition(CommType.MinigameEnd, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                switch (condition.Type)
                {
                    case CommCondition.IsSubmission:
                        Skill offence = result.EndOffence();
                        return condition.CompareBool(offence.HasSecondary(SecondaryType.Submission));

                    case CommCondition.Success:
                        // Success reads the KOSuccess of whichever side is defending. If the
                        // player is on offence it uses the opponent's effects, otherwise the
                        // player's own.
                        bool success = result.PlayerIsOffence ? result.OpponentEffects.KOSuccess : result.PlayerEffects.KOSuccess;
                        return condition.CompareBool(success);

                    default:
                        return false;
                }
            });
        }

        private bool CheckTurnTimer(object obj)
        {
            // Only a boxed float passes this test; a boxed double or int returns false. The value
            // is widened to double for CompareValue, so 12.5f becomes 12.5.
            if (!(obj is float))
            {
                return false;
            }

            double time = System.Convert.ToDouble(obj);
            return CheckCondition(CommType.TurnTimer, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                if (condition.Type == CommCondition.Remaining)
                {
                    return condition.CompareValue(time);
                }

                return false;
            });
        }

        private bool CheckRoundTimer(object obj)
        {
            // This Tuple exposes A and B. The cases below compare A as the remaining time and B as
            // the round count.
            Tuple<float, int> time = obj as Tuple<float, int>;
            if (time == null)
            {
                return false;
            }

            return CheckCondition(CommType.RoundTimer, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                switch (condition.Type)
                {
                    case CommCondition.Remaining:
                        return condition.CompareValue(time.A);

                    case CommCondition.RoundCount:
                        return condition.CompareValue(time.B);

                    default:
                        return false;
                }
            });
        }

        private bool CheckMoveSelection(object obj)
        {
            // Only a boxed int passes this test. It is converted to double so CompareValue gets
            // the same type as the other checks.
            if (!(obj is int))
            {
                return false;
            }

            double amount = System.Convert.ToDouble(obj);
            return CheckCondition(CommType.MoveSelection, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                if (condition.Type == CommCondition.Amount)
                {
                    return condition.CompareValue(amount);
                }

                return false;
            });
        }

        private bool CheckLock(object obj)
        {
            // Only a boxed bool passes this test. The Player condition compares it as the flag for
            // whether it was the player.
            if (!(obj is bool))
            {
                return false;
            }

            bool wasPlayer = System.Convert.ToBoolean(obj);
            return CheckCondition(CommType.Lock, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                if (condition.Type == CommCondition.Player)
                {
                    return condition.CompareBool(wasPlayer);
                }

                return false;
            });
        }

        private bool CheckRingGirl(object obj)
        {
            Match match = obj as Match;
            if (match == null)
            {
                return false;
            }

            return CheckCondition(CommType.RingGirl, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                if (condition.Type == CommCondition.RoundCount)
                {
                    return condition.CompareValue(match.Rounds.Count);
                }

                return false;
            });
        }

        private bool CheckStartRound(object obj)
        {
            Match match = obj as Match;
            if (match == null)
            {
                return false;
            }

            return CheckCondition(CommType.StartRound, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                switch (condition.Type)
                {
                    case CommCondition.RoundCount:
                        return condition.CompareValue(match.Rounds.Count);

                    case CommCondition.LastRound:
                        // This is true when the number of rounds started equals the match's round
                        // count. For example, with RoundCount 3 and three entries in Rounds it
                        // gives true.
                        return condition.CompareBool(match.Rounds.Count == match.RoundCount);

                    default:
                        return false;
                }
            });
        }

        private bool CheckEndRound(object obj)
        {
            Match match = obj as Match;
            if (match == null)
            {
                return false;
            }

            return CheckCondition(CommType.EndRound, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                switch (condition.Type)
                {
                    case CommCondition.RoundCount:
                        return condition.CompareValue(match.Rounds.Count);

                    case CommCondition.PlayerHealth:
                        return condition.CompareValue(match.Player.Health);

                    case CommCondition.OpponentHealth:
                        return condition.CompareValue(match.Opponent.Health);

                    default:
                        return false;
                }
            });
        }

        private bool CheckMatchEnd(object obj)
        {
            Match match = obj as Match;
            if (match == null)
            {
                return false;
            }

            return CheckCondition(CommType.MatchEnd, index =>
            {
                CommentaryCondition condition = m_Conditions[index];
                switch (condition.Type)
                {
                    case CommCondition.TKO:
                        // Each win-method condition compares whether match.Result.WinMethod equals
                        // one specific WinType.
                        return condition.CompareBool(match.Result.WinMethod == WinType.TKO);

                    case CommCondition.KO:
                        return condition.CompareBool(match.Result.WinMethod == WinType.KO);

                    case CommCondition.Submission:
                        return condition.CompareBool(match.Result.WinMethod == WinType.Submission);

                    case CommCondition.Points:
                        return condition.CompareBool(match.Result.WinMethod == WinType.Points);

                    case CommCondition.RoundCount:
                        return condition.CompareValue(match.Rounds.Count);

                    default:
                        return false;
                }
            });
        }

        private bool CheckGeneral()
        {
            // The General trigger never calls CheckCondition, so its condition list is ignored
            // even when it is not empty.
            return true;
        }
        #endregion
    }
}
