/*
 * Resolves one round of combat between the player and the opponent. Initialise sorts each side's
 * chosen skills into execution buckets, using separate tables for the offence side and the defence
 * side, applies pre-combat effects, and stores the lists in a static holder. GetResults then
 * repeatedly pairs the next attacking skill with a defending skill. For each pair it compares
 * their values to settle damage, cage position and secondary effects, and records the exchange as
 * a CruncherResult with start and end snapshots of both skills. Afterwards the exchanges made by
 * the latest takedown or standup attack are moved to the end. If no exchange dealt damage, the
 * defending skills' takedown and defence-transition effects are applied. Initialise must run
 * before GetResults, because both work through the shared static holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// All state lives in static fields, so only one crunch can be in progress at a time, and a new
    /// Initialise call discards the previous holder along with any skills GetResults has not yet
    /// consumed.
    /// </summary>
    public static class Cruncher
    {
        #region Fields

        // Used to get the results
        public static CruncherHolder _Holder = null;

        /// <summary>
        /// GetResults sets this back to false just before returning its results.
        /// </summary>
        public static bool ForceRandom = false;

        #endregion
        #region Functions

        // Load up the skills and order them into Offence/Defence
        public static void Initialise(TurnTracker player, TurnTracker opponent, ResultEffects playerEffects, ResultEffects opponentEffects)
        {
            // A fresh holder for each round; GetResults and every private helper below read it.
            _Holder = new CruncherHolder();
            // Decide whether the player is performing the offense action
            _Holder.PlayerIsOffence = player.State == Category.Offence;
            // Any player State other than Offence, not only Defence, makes the player the
            // defending side and the opponent the attacking side.
            if (player.State == Category.Offence)
            {
                // Player is doing the offense so we sort the skills appropriately
                _Holder.PlayerOrdered = SortOffence(player.ChosenSkills);
                _Holder.OpponentOrdered = SortDefence(opponent.ChosenSkills);
            }
            else
            {
                // Player is defending so we sort the skills appropriately
                _Holder.PlayerOrdered = SortDefence(player.ChosenSkills);
                _Holder.OpponentOrdered = SortOffence(opponent.ChosenSkills);
            }

            // Pre-combat effects run on each side's already bucketed list, with that side's own
            // ResultEffects, before any exchange is resolved.
            _Holder.PlayerOrdered = _Holder.PreCombatEffects(_Holder.PlayerOrdered, 0, playerEffects);
            _Holder.OpponentOrdered = _Holder.PreCombatEffects(_Holder.OpponentOrdered, 0, opponentEffects);

            // Re-sorts after the pre-combat pass so both lists end in the same Order-then-Index
            // arrangement that SortOffence and SortDefence produced.
            _Holder.PlayerOrdered = SortOrderedList(_Holder.PlayerOrdered);
            _Holder.OpponentOrdered = SortOrderedList(_Holder.OpponentOrdered);
        }

        // Gets a list of results from the given skills
        public static List<CruncherResult> GetResults()
        {
            // List of our results
            List<CruncherResult> results = new List<CruncherResult>();

            // If both players didn't choose any moves we still want to see take downs and such like so we do this hack
            if (_Holder.GetOffence().Count == 0 && _Holder.GetDefence().Count == 0)
            {
                // With no skills on either side the loop below never runs, so one empty result is
                // added; it carries only PlayerIsOffence, null skill slots and zero damage, and
                // the takedown and damage steps below skip it because its EndOffence is null.
                CruncherResult temp = new CruncherResult();
                temp.PlayerIsOffence = _Holder.PlayerIsOffence;
                results.Add(temp);
            }

            // While we have skills to test
            while (_Holder.GetOffence().Count > 0 || _Holder.GetDefence().Count > 0)
            {
                // Each call must remove at least one skill from the holder through RemoveOffence
                // or RemoveDefence, or this loop does not end; GetResult removes a skill once its
                // value falls to zero or below.
                CruncherResult temp = GetResult();
                results.Add(temp);
            }

            // Sort takedowns to end
            string startTKD = string.Empty;
            // Scans from the last result backwards, so startTKD names the latest exchange whose
            // attacking skill still has an active Takedown or Standup.
            for (int i = results.Count - 1; i >= 0; i--)
            {
                Skill skill = results[i].EndOffence();
                if (skill != null && (skill.HasActiveSecondary(Mmaf.SecondaryType.Takedown) ||
                    skill.HasActiveSecondary(Mmaf.SecondaryType.Standup)))
                {
                    startTKD = skill.Id;
                    break;
                }
            }

            // startTKD stays empty when no result ends with an active takedown or standup, and
            // then the result order is left unchanged.
            if (startTKD != string.Empty)
            {
                List<CruncherResult> move = new List<CruncherResult>();
                for (int i = 0; i < results.Count; i++)
                {
                    Skill skill = results[i].EndOffence();
                    // Matches by skill Id, so every result whose attacking skill has that Id is
                    // moved, not only the one found above.
                    if (skill != null && skill.Id == startTKD)
                    {
                        move.Add(results[i]);
                        // Removing at i shifts the next result into slot i, so the following
                        // decrement keeps it from being skipped.
                        results.RemoveAt(i);
                        i--;
                    }
                }
                // Remaining results whose attack merely has a Takedown or Standup secondary get
                // EffectActive set false on their end snapshot, so among the results only the
                // moved ones can still carry it active.
                results.ForEach((r) =>
                {
                    Skill s = r.EndOffence();
                    if (s != null && (s.HasSecondary(Mmaf.SecondaryType.Takedown) || s.HasSecondary(Mmaf.SecondaryType.Standup)))
                    {
                        s.EffectActive = false;
                    }
                });
                // Moved results are appended after all others in their original relative order, so
                // the takedown exchanges come last.
                move.ForEach((tkd) => results.Add(tkd));
            }

            // Apply takedown/standup if no damage was taken
            bool damage = false;
            // Only the unopposed-attack branch of GetResult and counters write PlayerDamage or
            // OpponentDamage, so damage stays false when every attack met a defence and no counter
            // added a positive amount.
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].DamageTaken())
                {
                    damage = true;
                    break;
                }
            }

            if (!damage)
            {
                // In that case, only exchanges with both an attacking and a defending skill are
                // considered.
                for (int i = 0; i < results.Count; i++)
                {
                    if (results[i].EndOffence() != null)
                    {
                        Skill def = results[i].EndDefence();
                        // The defence's final Value must be zero or more; the defending skill is
                        // passed as the takedown user, so its own side's effects fill the first
                        // effects slot: PlayerEffects when the opponent attacks, OpponentEffects
                        // when the player attacks.
                        if (def != null && def.Value >= 0)
                        {
                            // Apply take down
                            if (!results[i].PlayerIsOffence)
                            {
                                // Opponent is attacking
                                SecondaryEffectExecutor.Takedown(results[i].EndDefence(), results[i].PlayerEffects, results[i].OpponentEffects);
                            }
                            else
                            {
                                // Player is attacking
                                SecondaryEffectExecutor.Takedown(results[i].EndDefence(), results[i].OpponentEffects, results[i].PlayerEffects);
                            }
                            // DefenseTransition always receives PlayerEffects and then
                            // OpponentEffects, whichever side attacked.
                            SecondaryEffectExecutor.DefenseTransition(results[i].EndDefence(), results[i].PlayerEffects, results[i].OpponentEffects);
                        }
                    }
                }
            }

            ForceRandom = false;
            return results;
        }

        // Sorts the given moves into what order they will be executed in
        private static List<SortedSkill> SortOffence(List<CombatSkill> offense)
        {
            // List of sorted skills to be returned
            List<SortedSkill> results = new List<SortedSkill>();

            // Loop through all skills
            for (int i = 0; i < offense.Count; i++)
            {
                // Offence buckets: 0 for enhancers such as Combo, Critical or Feint, 2 for plain
                // skills and unlisted secondaries, 3 for Hold, Stamina and Stun, 4 for Knockout
                // and Submission, 5 for Standup, Takedown and Sweep; no offence skill gets 1.
                // Example: a Takedown skill at index 0 and a plain skill at index 1 sort plain
                // first, because 2 comes before 5.
                if (offense[i].Skill.Secondary.Attribute != SecondaryType.None)
                {
                    // Ordered skill depending on secondary
                    switch (offense[i].Skill.Secondary.Attribute)
                    {
                        // 0. Double
                        case SecondaryType.Combo:
                        case SecondaryType.Critical:
                        case SecondaryType.Overload:
                        case SecondaryType.Reinforce:
                        case SecondaryType.CleanHit:
                        case SecondaryType.Feint:
                        case SecondaryType.Transition:
                            results.Add(new SortedSkill(0, offense[i]));
                            break;
                        // 3. Knockback
                        case SecondaryType.Hold:
                        case SecondaryType.Stamina:
                        case SecondaryType.Stun:
                            results.Add(new SortedSkill(3, offense[i]));
                            break;
                        // 4. Effects Target
                        case SecondaryType.Knockout:
                        case SecondaryType.Submission:
                            results.Add(new SortedSkill(4, offense[i]));
                            break;
                        // 5. Effects Both
                        case SecondaryType.Standup:
                        case SecondaryType.Takedown:
                        case SecondaryType.Sweep:
                            results.Add(new SortedSkill(5, offense[i]));
                            break;
                        // Types not listed, for example Counter, Evade or Harden on an attacking
                        // skill, fall into the plain bucket.
                        default:
                            results.Add(new SortedSkill(2, offense[i]));
                            break;
                    }
                }
                else
                {
                    // Default attack skill
                    results.Add(new SortedSkill(2, offense[i]));
                }
            }
            return SortOrderedList(results);
        }

        // Sorts the given moves into defensive moves
        private static List<SortedSkill> SortDefence(List<CombatSkill> defence)
        {
            // List of sorted skills to be returned
            List<SortedSkill> results = new List<SortedSkill>();

            // Loop through all skills
            for (int i = 0; i < defence.Count; i++)
            {
                // Defence buckets: 0 for Critical, Overload, Reinforce and Feint, 1 for Evade,
                // Hold and Harden, 3 for Counter and DefenseTransition, 4 for Standup, Takedown
                // and Sweep, and 2 for everything else; Combo, CleanHit and Transition, which are
                // 0 on offence, land in 2 here.
                if (defence[i].Skill.Secondary.Attribute != SecondaryType.None)
                {
                    // Ordered skill depending on secondary
                    switch (defence[i].Skill.Secondary.Attribute)
                    {
                        // 0. Offence Enhance
                        case SecondaryType.Critical:
                        case SecondaryType.Overload:
                        case SecondaryType.Reinforce:
                        case SecondaryType.Feint:
                            results.Add(new SortedSkill(0, defence[i]));
                            break;
                        // 1. Reduce damage
                        case SecondaryType.Evade:
                        case SecondaryType.Hold:
                        case SecondaryType.Harden:
                            results.Add(new SortedSkill(1, defence[i]));
                            break;
                        // 3. Reduce position
                        case SecondaryType.Counter:
                        case SecondaryType.DefenseTransition:
                            results.Add(new SortedSkill(3, defence[i]));
                            break;
                        // 4. Effects both
                        case SecondaryType.Standup:
                        case SecondaryType.Takedown:
                        case SecondaryType.Sweep:
                            results.Add(new SortedSkill(4, defence[i]));
                            break;
                        default:
                            results.Add(new SortedSkill(2, defence[i]));
                            break;
                    }
                }
                else
                {
                    // Default attack skill
                    results.Add(new SortedSkill(2, defence[i]));
                }
            }
            return SortOrderedList(results);
        }

        // Sorts the given moves with order and targets
        private static List<SortedSkill> SortOrderedList(List<SortedSkill> sorter)
        {
            // LINQ's OrderBy is stable, so skills equal in both Order and Index keep their input
            // order. Example: entries (Order 2, Index 5), (0, 3) and (2, 1) come out as (0, 3),
            // (2, 1), (2, 5).
            return sorter.OrderBy(x => x.Order).ThenBy(x => x.Item.Index).ToList();
        }

        // Get a result of the next two skills
        private static CruncherResult GetResult()
        {
            // Our result to be returned
            CruncherResult result = new CruncherResult();
            // Resolves one exchange; in the plain case the smaller of the attack and defence
            // values becomes damageTaken and is subtracted from both. Example: attack 5 against
            // defence 3 gives damageTaken 3 and the defence's position; the defence drops to 0 and
            // is removed, while the attack is left with 2.
            result.PlayerIsOffence = _Holder.PlayerIsOffence;

            // The skill being used to attack
            SortedSkill offenceSkill = _Holder.GetFirstOffense();

            // The skill being used to defend
            SortedSkill defenceSkill = (offenceSkill != null) ? _Holder.FindDefence(offenceSkill) : _Holder.GetFirstDefense();

            // Runs before the start snapshot, so the recorded start skills already have
            // EffectActive and the listed SecondaryUsed flags cleared.
            ResetSecondaries(offenceSkill, defenceSkill);
            // Start copies are taken through Skill.Clone before any value changes below; the end
            // copies taken at the bottom reflect those changes.
            AddSkillsToResult(result, offenceSkill, defenceSkill, true);

            // Setup result details
            ResultEffects player = _Holder.PlayerIsOffence ? result.PlayerEffects : result.OpponentEffects;
            // From here on, the local player means the attacking side's effects and opponent the
            // defending side's, whichever of them is the human player; the Apply calls and
            // SetPosition calls rely on this mapping.
            ResultEffects opponent = _Holder.PlayerIsOffence ? result.OpponentEffects : result.PlayerEffects;

            // Apply before action secondaries
            ApplySecondary(offenceSkill, player, opponent);

            // Default damage taken just incase there is no defence player
            int damageTaken = 0;
            // Get position of offence for use by both
            if (offenceSkill != null)
            {
                // Without a defence this full value stays as damageTaken; the attacker takes the
                // move's position and the defender takes the flipped one.
                damageTaken = offenceSkill.Item.Skill.Value;
                // Update player positions
                CagePosition position = offenceSkill.Item.Skill.Move.Position;
                player.SetPosition(position);
                opponent.SetPosition(position.FlipPosition());
            }

            // Apply before action secondaries
            ApplySecondary(defenceSkill, opponent, player);

            // Run secondaries on skills if a defence
            if (defenceSkill != null && offenceSkill != null)
            {
                // Defence secondaries run before the value comparison, so Evade is settled before
                // the check below, and counters, sweeps and holds compare values from before this
                // exchange's reductions.
                ApplyDefenseSecondary(result, offenceSkill, defenceSkill, player, opponent);

                // Prevent attack from being used if the defence skill has evade active
                if (!defenceSkill.Item.Skill.HasActiveSecondary(SecondaryType.Evade))
                {
                    // Get damage of winner and set position
                    if (offenceSkill.Item.Skill.Value >= defenceSkill.Item.Skill.Value)
                    {
                        // A tie or a stronger attack makes the defence's value the damage, and the
                        // defence's position wins. Example: 4 against 4 gives damageTaken 4, and
                        // both skills reach 0.
                        damageTaken = defenceSkill.Item.Skill.Value;
                        CagePosition position = defenceSkill.Item.Skill.Move.Position;
                        player.SetPosition(position.FlipPosition());
                        opponent.SetPosition(position);
                    }
                    else
                    {
                        // A stronger defence makes the attack's value the damage, and the attack's
                        // position stands.
                        damageTaken = offenceSkill.Item.Skill.Value;
                        CagePosition position = offenceSkill.Item.Skill.Move.Position;
                        player.SetPosition(position);
                        opponent.SetPosition(position.FlipPosition());
                    }
                }
                else
                {
                    // With Evade active, damage stays at the attack's full value but the
                    // defender's move sets the positions; the defending skill is not reduced
                    // further down.
                    damageTaken = offenceSkill.Item.Skill.Value;
                    CagePosition position = defenceSkill.Item.Skill.Move.Position;
                    player.SetPosition(position.FlipPosition());
                    opponent.SetPosition(position);
                }
            }

            // Setup the values to be returned later
            if (offenceSkill != null)
            {
                // With no defence, damageTaken is the attack's whole value; a skill at zero or
                // below leaves the holder, which is what lets the GetResults loop progress.
                offenceSkill.Item.Skill.ChangeValueModifier(-damageTaken);
                if (offenceSkill.Item.Skill.Value <= 0)
                {
                    _Holder.RemoveOffence(offenceSkill);
                }
            }

            if (defenceSkill != null)
            {
                // Reduce damage
                if (offenceSkill != null)
                {
                    // Harden is tested with HasSecondary rather than HasActiveSecondary, and the
                    // defence value only drops when SecondaryEffectExecutor.Harden returns true.
                    if (defenceSkill.Item.Skill.HasSecondary(SecondaryType.Harden))
                    {
                        if (SecondaryEffectExecutor.Harden(defenceSkill.Item.Skill, damageTaken))
                        {
                            defenceSkill.Item.Skill.ChangeValueModifier(-damageTaken);
                        }
                    }
                    else if (defenceSkill.Item.Skill.HasActiveSecondary(SecondaryType.Evade))
                    {
                        // Do nothing
                    }
                    else
                    {
                        // Counter: the defence still loses damageTaken, and Secondary.Value1,
                        // truncated to int, goes to AddTargetDamage for the attacking skill, using
                        // the attacker's effects (PlayerEffects when the player attacks).
                        if (defenceSkill.Item.Skill.HasActiveSecondary(SecondaryType.Counter))
                        {
                            defenceSkill.Item.Skill.ChangeValueModifier(-damageTaken);
                            if (_Holder.PlayerIsOffence)
                            {
                                _Holder.AddTargetDamage(offenceSkill.Item.Skill, (int)defenceSkill.Item.Skill.Secondary.Value1, result.PlayerEffects);
                            }
                            else
                            {
                                _Holder.AddTargetDamage(offenceSkill.Item.Skill, (int)defenceSkill.Item.Skill.Secondary.Value1, result.OpponentEffects);
                            }
                        }
                        else
                        {
                            defenceSkill.Item.Skill.ChangeValueModifier(-damageTaken);
                        }
                    }
                }

                // Remove skill if counter is involved or damage is low
                if ((offenceSkill == null && damageTaken == 0) || defenceSkill.Item.Skill.Value <= 0)
                {
                    // With no attack left, damageTaken stays 0, so a lone defence is always
                    // removed after one exchange; otherwise it is removed once its value is zero
                    // or below.
                    _Holder.RemoveDefence(defenceSkill);
                }
            }
            else
            {
                // Player who isn't doing any defence so we dump the damage on them
                if (!_Holder.PlayerIsOffence)
                {
                    // Unopposed attack while the opponent attacks: the full value lands on the
                    // player, offence secondaries run with OpponentEffects as the attacker, and
                    // the same amount goes to AddTargetDamage; this branch relies on offenceSkill
                    // being non-null.
                    result.PlayerDamage = damageTaken;
                    ApplyOffenceSecondary(offenceSkill.Item.Skill, result.OpponentEffects, result.PlayerEffects, damageTaken);
                    _Holder.AddTargetDamage(offenceSkill.Item.Skill, damageTaken, result.PlayerEffects);
                }
                else
                {
                    result.OpponentDamage = damageTaken;
                    ApplyOffenceSecondary(offenceSkill.Item.Skill, result.PlayerEffects, result.OpponentEffects, damageTaken);
                    _Holder.AddTargetDamage(offenceSkill.Item.Skill, damageTaken, result.OpponentEffects);
                }
            }

            // Reduction is the amount taken off the attacking skill, including its full value when
            // there was no defence or when Evade was active.
            result.Reduction = damageTaken;
            AddSkillsToResult(result, offenceSkill, defenceSkill, false);
            return result;
        }

        // Add the skills to the given result
        private static void AddSkillsToResult(CruncherResult result, SortedSkill offence, SortedSkill defence, bool start)
        {
            // A null skill leaves that side's slot unset, because AddPlayerSkill and
            // AddOpponentSkill ignore null.
            result.AddPlayerSkill(_Holder.PlayerIsOffence ? offence : defence, start);
            result.AddOpponentSkill(_Holder.PlayerIsOffence ? defence : offence, start);
        }

        // Clear up any secondaries that may have been added
        private static void ResetSecondaries(SortedSkill offence, SortedSkill defence)
        {
            // Every Apply method below skips a skill whose SecondaryUsed is set, so clearing it
            // for these reactive types lets them fire again in each exchange the skill joins.
            List<SecondaryType> remove = new List<SecondaryType>()
            {
                SecondaryType.Counter,
                SecondaryType.Harden,
                SecondaryType.Evade,
                SecondaryType.Stamina,
                SecondaryType.Hold
            };

            List<SecondaryType> singleExecute = new List<SecondaryType>() {
                SecondaryType.Combo,
                SecondaryType.Critical
            };

            Match match = Singleton<CombatInfo>.Instance.Match;
            // Without a current Match nothing is reset, and EffectActive and SecondaryUsed keep
            // whatever the previous exchange left.
            if (match != null)
            {
                bool remote = match.Type == MatchType.PvP || match.Type == MatchType.Spectate;
                if (offence != null)
                {
                    // Pre-combat skills keep EffectActive across exchanges; any other skill starts
                    // each exchange with it off.
                    if (!offence.Item.Skill.IsPrecombat())
                    {
                        offence.Item.Skill.EffectActive = false;
                    }
                    SecondaryType type = offence.Item.Skill.Secondary.Attribute;
                    if (remote)
                    {
                        // Skip double effect secondaries, dealt with on client
                        if (!singleExecute.Contains(type) && remove.Contains(type))
                        {
                            offence.Item.Skill.SecondaryUsed = false;
                        }
                    }
                    else
                    {
                        if (remove.Contains(type))
                        {
                            offence.Item.Skill.SecondaryUsed = false;
                        }
                    }
                }
                if (defence != null)
                {
                    if (!defence.Item.Skill.IsPrecombat())
                    {
                        defence.Item.Skill.EffectActive = false;
                    }
                    // The seconary type for this skill
                    SecondaryType type = defence.Item.Skill.Secondary.Attribute;
                    if (remote)
                    {
                        // Skip double effect secondaries, dealt with on client
                        if (!singleExecute.Contains(type) && remove.Contains(type))
                        {
                            defence.Item.Skill.SecondaryUsed = false;
                        }
                    }
                    else
                    {
                        if (remove.Contains(type))
                        {
                            defence.Item.Skill.SecondaryUsed = false;
                        }
                    }
                }
            }
        }

        // Apply effects that can be performed before the action
        private static void ApplySecondary(SortedSkill skill, ResultEffects user, ResultEffects other)
        {
            // Only Transition is handled here, through ChangePosition; GetResult calls this before
            // its own SetPosition calls for that step, and every other type does nothing at this
            // stage.
            if (skill != null && !skill.Item.Skill.SecondaryUsed)
            {
                SecondaryEffect effect = skill.Item.Skill.Secondary;
                if (effect.Attribute != SecondaryType.None)
                {
                    // Work out which secondary
                    switch (effect.Attribute)
                    {
                        case SecondaryType.Transition:
                            SecondaryEffectExecutor.ChangePosition(skill.Item.Skill, user, other);
                            break;
                    }
                }
            }
        }

        // Apply secondaries that can be executed early on in a round
        private static void ApplyOffenceSecondary(Skill skill, ResultEffects attacker, ResultEffects defender, int reduction)
        {
            // Runs only for an unopposed attack, with reduction being the full damage dealt.
            // Submission and Knockout receive that amount, Takedown and Standup share one
            // executor, Stun and Hold act on the defender, and Stamina acts on the attacker.
            if (skill != null && !skill.SecondaryUsed)
            {
                SecondaryEffect effect = skill.Secondary;

                switch (effect.Attribute)
                {
                    case SecondaryType.Submission:
                        SecondaryEffectExecutor.Submission(skill, attacker, reduction);
                        break;
                    case SecondaryType.Knockout:
                        SecondaryEffectExecutor.Knockout(skill, attacker, reduction);
                        break;
                    case SecondaryType.Takedown:
                    case SecondaryType.Standup:
                        SecondaryEffectExecutor.Takedown(skill, attacker, defender);
                        break;
                    case SecondaryType.Sweep:
                        SecondaryEffectExecutor.Sweep(skill, attacker, defender);
                        break;
                    case SecondaryType.Stun:
                        SecondaryEffectExecutor.Stun(skill, defender);
                        break;
                    case SecondaryType.Hold:
                        SecondaryEffectExecutor.Hold(skill, defender);
                        break;
                    case SecondaryType.Stamina:
                        SecondaryEffectExecutor.Stamina(skill, attacker);
                        break;
                }
                // Checked after the executor call, so a Knockout or Submission left active marks
                // KOAvailable on the defender's effects, which CruncherResult.KOAvailable then
                // reports.
                if (skill.HasActiveSecondary(SecondaryType.Knockout) || 
                    skill.HasActiveSecondary(SecondaryType.Submission))
                {
                    defender.KOAvailable = true;
                }
            }
        }

        // Apply secondaries that can only be executed on defence
        private static void ApplyDefenseSecondary(CruncherResult result, SortedSkill offence, SortedSkill defence, 
            ResultEffects offenceEffect, ResultEffects defenceEffect)
        {
            // offenceEffect is the attacker's ResultEffects and defenceEffect the defender's,
            // matching the player and opponent locals in GetResult.
            if (!defence.Item.Skill.SecondaryUsed)
            {
                // These four apply only when the defence holds or ties (the attack value is not
                // above the defence value), and only the first match in the order Counter, Sweep,
                // Hold, Stamina runs.
                if (offence.Item.Skill.Value <= defence.Item.Skill.Value)
                {
                    if (defence.Item.Skill.HasSecondary(SecondaryType.Counter))
                    {
                        SecondaryEffectExecutor.Counter(defence.Item.Skill, offenceEffect);
                        // Both branches add the attacker's Counter value to the attacker's own
                        // damage field, since offenceEffect is result.OpponentEffects when the
                        // opponent attacks. Example: the player attacks with 3 into a countering
                        // defence of 5, so PlayerDamage grows by the player's Counter.
                        if (result.PlayerIsOffence)
                        {
                            result.PlayerDamage += offenceEffect.Counter;
                        }
                        else
                        {
                            result.OpponentDamage += result.OpponentEffects.Counter;
                        }
                    }
                    else if (defence.Item.Skill.HasSecondary(SecondaryType.Sweep))
                    {
                        SecondaryEffectExecutor.Sweep(defence.Item.Skill, defenceEffect, offenceEffect);
                    }
                    else if (defence.Item.Skill.HasSecondary(SecondaryType.Hold))
                    {
                        SecondaryEffectExecutor.Hold(defence.Item.Skill, offenceEffect);
                    }
                    else if (defence.Item.Skill.HasSecondary(SecondaryType.Stamina))
                    {
                        SecondaryEffectExecutor.Stamina(defence.Item.Skill, defenceEffect);
                    }
                }
                // Evade is passed to its executor whatever the values are, before GetResult checks
                // HasActiveSecondary(Evade).
                if (defence.Item.Skill.HasSecondary(SecondaryType.Evade))
                {
                    SecondaryEffectExecutor.Evade(defence.Item.Skill);
                }
            }
        }

        #endregion
    }

    // Used for cruncher to determine the level and store it with skill
    public class SortedSkill
    {
        // The object constructor
        public SortedSkill() { }

        // The object constructor
        public SortedSkill(int order, CombatSkill item)
        {
            // Order is the bucket from SortOffence or SortDefence; SortOrderedList puts the lowest
            // first and uses Item.Index to break ties.
            Order = order;
            Item = item;
        }

        // The order (L-H) that they appear in the display and apply in logic
        public int Order { get; set; }
        // The skill in question
        public CombatSkill Item { get; set; }

        /// <summary>
        /// Returns null for null input; otherwise it builds a new SortedSkill with the same Order
        /// and Index and a skill from Skill.Clone, and it needs Item to be non-null.
        /// </summary>
        public static SortedSkill Clone(SortedSkill cloner)
        {
            if (cloner == null)
            {
                return null;
            }
            SortedSkill result = new SortedSkill();
            result.Order = cloner.Order;
            Skill skill = Skill.Clone(cloner.Item.Skill);
            result.Item = new CombatSkill(cloner.Item.Index, skill);
            return result;
        }
    }

    // Used to get the result of the crunching
    public class CruncherResult
    {
        // Construtor for class
        public CruncherResult()
        {
            // Both effect sets exist from construction, so GetResult and GetResults write into
            // them directly; the skill slots stay null until AddPlayerSkill or AddOpponentSkill
            // fills them.
            PlayerEffects = new ResultEffects();
            OpponentEffects = new ResultEffects();
        }

        // Who is attacking in this result
        public bool PlayerIsOffence { get; set; }

        // The player skill at start
        public CombatSkill PlayerStartSkill { get; private set; }
        // The opponent skill at start
        public CombatSkill OpponentStartSkill { get; private set; }
        // The player skill at end
        public CombatSkill PlayerEndSkill { get; private set; }
        // The opponent skill at end
        public CombatSkill OpponentEndSkill { get; private set; }

        // The damage the player has been dealt this round
        public int PlayerDamage { get; set; }
        // The damage the opponent has been dealt this round
        public int OpponentDamage { get; set; }

        // Results of attack related effects for player
        public ResultEffects PlayerEffects { get; set; }
        // Results of attack related effects for opponent
        public ResultEffects OpponentEffects { get; set; }

        // The reduction the defender managed against this skill
        public int Reduction { get; set; }

        // Set what skill performed by player
        public void AddPlayerSkill(SortedSkill skill, bool start)
        {
            if (skill != null)
            {
                // The slot gets a new CombatSkill with the same Index, wrapping Skill.Clone's
                // result; a second call with the same start flag overwrites it.
                Skill copy = Skill.Clone(skill.Item.Skill);

                if (start)
                {
                    PlayerStartSkill = new CombatSkill(skill.Item.Index, copy);
                }
                else
                {
                    PlayerEndSkill = new CombatSkill(skill.Item.Index, copy);
                }
            }
        }

        // Set what skill performed by opponent
        public void AddOpponentSkill(SortedSkill skill, bool start)
        {
            if (skill != null)
            {
                Skill copy = Skill.Clone(skill.Item.Skill);

                if (start)
                {
                    OpponentStartSkill = new CombatSkill(skill.Item.Index, copy);
                }
                else
                {
                    OpponentEndSkill = new CombatSkill(skill.Item.Index, copy);
                }
            }
        }

        // Is any damage produced
        public bool DamageTaken()
        {
            // Only positive values count, so zero or negative damage on both sides reads as no
            // damage.
            if (OpponentDamage > 0 || PlayerDamage > 0)
            {
                return true;
            }
            return false;
        }

        public Skill StartOffence()
        {
            // Maps snapshots to roles: the player's when PlayerIsOffence is set, otherwise the
            // opponent's, and null when that side had no skill; StartDefence and the End methods
            // follow the same mapping.
            return (PlayerIsOffence) ? PlayerStartSkill == null ? 
                null : PlayerStartSkill.Skill : OpponentStartSkill == null ? null : OpponentStartSkill.Skill;
        }

        public Skill StartDefence()
        {
            return (PlayerIsOffence) ? OpponentStartSkill == null ? 
                null : OpponentStartSkill.Skill : PlayerStartSkill == null ? null : PlayerStartSkill.Skill;
        }

        public Skill EndOffence()
        {
            return (PlayerIsOffence) ? PlayerEndSkill == null ? 
                null : PlayerEndSkill.Skill : OpponentEndSkill == null ? null : OpponentEndSkill.Skill;
        }

        public Skill EndDefence()
        {
            return (PlayerIsOffence) ? OpponentEndSkill == null ? 
                null : OpponentEndSkill.Skill : PlayerEndSkill == null ? null : PlayerEndSkill.Skill;
        }

        // Gets the damage dealt by offense
        public int GetOffenseDamage()
        {
            // Returns the damage recorded against the attacking side, which GetResult fills only
            // from counters; GetDefenseDamage returns the defending side's, where unopposed
            // attacks land.
            return (PlayerIsOffence) ? PlayerDamage : OpponentDamage;
        }

        // Gets the damage dealt by defence
        public int GetDefenseDamage()
        {
            return (PlayerIsOffence) ? OpponentDamage : PlayerDamage;
        }

        // Is a KO available from either fighter
        public bool KOAvailable()
        {
            // True when either side's effects had KOAvailable set, which ApplyOffenceSecondary
            // does on the defender after an active Knockout or Submission.
            if (PlayerEffects.KOAvailable || OpponentEffects.KOAvailable)
            {
                return true;
            }
            return false;
        }
    }
}
