/*
 * Resolves each secondary effect of a combat skill by setting its EffectActive and SecondaryUsed
 * flags and, depending on the effect, changing its sort order, its value modifier or a
 * ResultEffects record. Critical, Combo and Evade decide success from a stored EffectCount entry
 * or, outside PvP and Spectate matches, from a fresh roll that they do not read back.
 * Cruncher.ForceRandom overrides the result of each of these three. Value1 and Value2 of the
 * skill's Secondary carry each effect's amount, chance or target CagePosition. Hold, Stun,
 * Counter, Submission and Knockout return early once EffectActive is set, so calling them again
 * adds nothing.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// This class is used to evaluate the results of our Secondary Effects
    /// </summary>
    public static class SecondaryEffectExecutor
    {
        /// <summary>
        /// Feint, Critical and Combo set Order to 2, while Harden and CleanHit set it to 1.
        /// </summary>
        public static void Feint(SortedSkill skill)
        {
            skill.Order = 2;
            skill.Item.Skill.EffectActive = true;
            skill.Item.Skill.SecondaryUsed = true;
        }

        public static void Harden(SortedSkill skill)
        {
            skill.Order = 1;
            skill.Item.Skill.EffectActive = true;
            skill.Item.Skill.SecondaryUsed = true;
        }

        public static void Critical(SortedSkill skill)
        {
            skill.Item.Skill.SecondaryUsed = true;

            bool isSuccessful = false;

            // A positive first EffectCount entry counts as success in any match type; in PvP or
            // Spectate matches it is the only way to succeed, since no roll is made there.
            if (skill.Item.Skill.EffectCount.Count > 0
                    && skill.Item.Skill.EffectCount[0] > 0)
            {
                isSuccessful = true;
            }
            else if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP
                && Singleton<CombatInfo>.Instance.Match.Type != MatchType.Spectate)
            {
                int randomValue = Utilities.GetRandom(0, 100);

                // The roll succeeds when it is at most Value1, so a larger Value1 gives a higher
                // chance.
                if (randomValue <= skill.Item.Skill.Secondary.Value1)
                {
                    isSuccessful = true;
                }
            }

            // ForceRandom wins over the stored count and the roll.
            if(Cruncher.ForceRandom) { isSuccessful = true; }

            if (isSuccessful)
            {
                // The modifier changes only on success, while SecondaryUsed is set whatever the
                // outcome.
                skill.Item.Skill.ChangeValueModifier((int) skill.Item.Skill.Secondary.Value2);
                skill.Order = 2;
                skill.Item.Skill.EffectActive = true;
            }
        }

        public static List<SortedSkill> Combo(SortedSkill skill)
        {
            skill.Item.Skill.SecondaryUsed = true;

            int effectCount = 0;

            // In PvP or Spectate matches the hit count comes only from the stored first
            // EffectCount entry, and stays 0 if the list is empty.
            if(skill.Item.Skill.EffectCount.Count > 0)
                effectCount = skill.Item.Skill.EffectCount[0];

            if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP
                && Singleton<CombatInfo>.Instance.Match.Type != MatchType.Spectate)
            {
                effectCount = Utilities.GetRandom(0, (int) skill.Item.Skill.Secondary.Value1 + 1);
                // The rolled count is recorded through AddEffectCount, so the number of extra hits
                // is kept along with the skill.
                skill.Item.Skill.AddEffectCount(effectCount);
            }

            // ForceRandom sets the count to Value1, truncated to int.
            if (Cruncher.ForceRandom) { effectCount = (int) skill.Item.Skill.Secondary.Value1; }

            List<SortedSkill> skills = new List<SortedSkill>();

            skill.Item.Skill.EffectActive = true;
            skill.Order = 2;

            // Each extra entry gets Order 2 and a new CombatSkill wrapping the same Index and the
            // same Skill object, so every copy shares that skill's state. For example, a count of
            // 3 returns three entries, and 0 returns an empty list.
            for (int i = 0; i < effectCount; i++)
            {
                skills.Add(new SortedSkill(2, new CombatSkill(skill.Item.Index, skill.Item.Skill)));
            }

            return skills;
        }

        public static void Transition(List<SortedSkill> skills, SortedSkill current)
        {
            current.Item.Skill.SecondaryUsed = true;
            
            for (int i = 0; i < skills.Count; i++)
            {
            }

            current.Item.Skill.EffectActive = true;
        }
        #region 1.5

        /// <summary>
        /// Returns true, leaving both flags unset, when value is at least skill.Value; otherwise it
        /// marks the skill active and used and returns false. For example, value 5 against Value 8
        /// gives false; 8 against 8 gives true. A null skill gives false.
        /// </summary>
        public static bool Harden(Skill skill, int value)
        {
            if (skill == null) return false;

            if (value >= skill.Value)
            {
                return true;
            }
            else
            {
                skill.SecondaryUsed = true;
                skill.EffectActive = true;

                return false;
            }
        }

        public static void Stamina(Skill skill, ResultEffects affectedEffects)
        {
            skill.SecondaryUsed = true;

            // Value1 is put into a new ResultEffects, which is merged through Combine rather than
            // written straight into affectedEffects; Overload, Hold, Stun and Counter work the
            // same way.
            ResultEffects staminaEffect = new ResultEffects();
            staminaEffect.Stamina += (int)skill.Secondary.Value1;
            affectedEffects.Combine(staminaEffect);

            skill.EffectActive = true;
        }

        public static void Evade(Skill skill)
        {
            skill.SecondaryUsed = true;

            bool isSuccessful = false;

            if (skill.EffectCount.Count > 0 
                && skill.EffectCount[0] > 0)
            {
                isSuccessful = true;
            }
            else if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP
                && Singleton<CombatInfo>.Instance.Match.Type != MatchType.Spectate)
            {
                int randomValue = Utilities.GetRandom(0, 100);

                if (randomValue <= skill.Secondary.Value1)
                {
                    isSuccessful = true;
                }
            }

            if (Cruncher.ForceRandom) { isSuccessful = true; }

            // Unlike Critical, Evade removes the first EffectCount entry after reading it, so each
            // call uses up one stored result. For example, [1, 0] succeeds and leaves [0]; in a
            // PvP match the next call then fails.
            if (skill.EffectCount.Count > 0)
                skill.EffectCount.RemoveAt(0);

            if (isSuccessful)
            {
                skill.EffectActive = true;
            }
        }

        public static void Overload(Skill skill, ResultEffects affectedEffects)
        {
            ResultEffects overload = new ResultEffects();
            overload.Overload += (int)skill.Secondary.Value1;
            affectedEffects.Combine(overload);

            skill.SecondaryUsed = true;
            skill.EffectActive = true;
        }

        public static void Hold(Skill skill, ResultEffects affectedEffects)
        {
            // The three guards make Hold a no-op for a missing or non-Hold secondary, or for a
            // skill already active; Stun and Counter guard the same way.
            if (skill.Secondary == null) return;
            if (skill.Secondary.Attribute != SecondaryType.Hold) return;
            if (skill.EffectActive) return;

            ResultEffects overload = new ResultEffects();
            overload.Overload += (int)skill.Secondary.Value1;
            affectedEffects.Combine(overload);

            skill.EffectActive = true;
            skill.SecondaryUsed = true;
        }

        public static void CleanHit(SortedSkill skill)
        {
            // The skill's own Value is passed as the modifier change.
            skill.Item.Skill.ChangeValueModifier(skill.Item.Skill.Value);
            skill.Order = 1;
            skill.Item.Skill.EffectActive = true;
            skill.Item.Skill.SecondaryUsed = true;
        }

        public static void Stun(Skill skill, ResultEffects affectedEffects)
        {
            if (skill.Secondary == null) return;
            if (skill.Secondary.Attribute != SecondaryType.Stun) return;
            if (skill.EffectActive) return;

            ResultEffects stun = new ResultEffects();
            stun.Stun += (int)skill.Secondary.Value1;
            affectedEffects.Combine(stun);

            skill.EffectActive = true;
            skill.SecondaryUsed = true;
        }

        public static void Counter(Skill skill, ResultEffects affectedEffects)
        {
            if (skill.Secondary == null) return;
            if (skill.Secondary.Attribute != SecondaryType.Counter) return;
            if (skill.EffectActive) return;

            ResultEffects counter = new ResultEffects();
            counter.Counter += (int)skill.Secondary.Value1;
            affectedEffects.Combine(counter);

            skill.EffectActive = true;
            skill.SecondaryUsed = true;
        }

        public static void Submission(Skill skill, ResultEffects effectedEffects, int damage)
        {
            skill.SecondaryUsed = true;

            // SecondaryUsed is set before the EffectActive check, so an already active skill is
            // still marked used; Knockout behaves the same.
            if (skill.EffectActive) return;

            ResultEffects submission = new ResultEffects();

            if (skill.HasSecondary(SecondaryType.Submission))
            {
                effectedEffects.Combine(submission);
                skill.EffectActive = true;
            }
        }

        public static void Knockout(Skill skill, ResultEffects effectedEffects, int damage)
        {
            skill.SecondaryUsed = true;

            if (skill.EffectActive) return;

            ResultEffects knockout = new ResultEffects();

            if (skill.HasSecondary(SecondaryType.Knockout))
            {
                effectedEffects.Combine(knockout);
                skill.EffectActive = true;
            }
        }

        public static void Reinforce(Skill skill, List<SortedSkill> skills)
        {
            // Nothing happens with a single skill or none: the flags stay unset and no modifier
            // changes. Otherwise every skill in the list other than this one gets Value1 added
            // through ChangeValueModifier.
            if (skills.Count > 1)
            {
                skills.ForEach(s => {
                    if (s.Item.Skill != skill)
                        s.Item.Skill.ChangeValueModifier((int)skill.Secondary.Value1);
                });

                skill.SecondaryUsed = true;
                skill.EffectActive = true;
            }
        }

        public static void Takedown(Skill skill, ResultEffects attacker, ResultEffects defender)
        {
            if (skill == null) return;
            if (skill.Secondary == null) return;
            // Standup secondaries take this same path. The position changes only when
            // AllowTakedown is set, but the flags are set either way.
            if (skill.Secondary.Attribute != SecondaryType.Takedown
                && skill.Secondary.Attribute != SecondaryType.Standup) return;

            if (Singleton<CombatInfo>.Instance.Info.AllowTakedown)
                ChangePosition(skill, attacker, defender);

            skill.EffectActive = true;
            skill.SecondaryUsed = true;
        }

        public static void DefenseTransition(Skill skill, ResultEffects attacker, ResultEffects defender)
        {
            if (skill == null) return;
            if (skill.Secondary == null) return;
            if (skill.Secondary.Attribute != SecondaryType.DefenseTransition) return;

            // This is the reverse of Sweep: the defender takes the Value1 position and the
            // attacker takes its flip. Both positions are set directly instead of through Combine.
            CagePosition attackerPosition = ((CagePosition)skill.Secondary.Value1);
            attacker.SetPosition(attackerPosition.FlipPosition());
            defender.SetPosition(attackerPosition);

            skill.EffectActive = true;
            skill.SecondaryUsed = true;
        }

        public static void Sweep(Skill skill, ResultEffects attacker, ResultEffects defender)
        {
            if (skill == null) return;
            if (skill.Secondary == null) return;
            if (skill.Secondary.Attribute != SecondaryType.Sweep) return;

            CagePosition attackerPosition = ((CagePosition)skill.Secondary.Value1);
            attacker.SetPosition(attackerPosition);
            defender.SetPosition(attackerPosition.FlipPosition());

            skill.EffectActive = true;
            skill.SecondaryUsed = true;
        }

        /// <summary>
        /// Does not check Secondary, so callers must ensure it is non-null, as Takedown does. The
        /// attacker gets the Value1 position and the defender its flip, each merged in through
        /// Combine.
        /// </summary>
        public static void ChangePosition(Skill skill, ResultEffects attacker, ResultEffects defender)
        {
            ResultEffects attackerEffect = new ResultEffects();
            ResultEffects defenderEffect = new ResultEffects();

            CagePosition position = ((CagePosition) skill.Secondary.Value1);
            attackerEffect.SetPosition(position);
            defenderEffect.SetPosition(position.FlipPosition());

            attacker.Combine(attackerEffect);
            defender.Combine(defenderEffect);
        }

        #endregion
    }
}
