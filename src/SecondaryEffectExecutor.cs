/*
 * Applies the secondary effects of combat skills. Methods taking a SortedSkill change its Order
 * and value modifier. Methods taking a Skill build a fresh ResultEffects holding one amount or
 * position and merge it into the affected side with Combine. Most methods set EffectActive, and
 * several return early when it is already set. Random rolls happen only outside PvP and Spectate
 * matches; in those two, activation rests on EffectCount.
 */
using System.Collections.Generic;
using System.Linq;

public static class SecondaryEffectExecutor
{
	public static void Feint(SortedSkill skill)
	{
		skill.Order = 2;
		skill.Item.Skill.EffectActive = true;
	}

	public static void Harden(SortedSkill skill)
	{
		skill.Order = 1;
		skill.Item.Skill.EffectActive = true;
	}

	/// <summary>
	/// Activates when EffectCount is positive, or, outside PvP and Spectate, when a roll from
	/// GetRandom(0, 100) is at or below Value1; a Value1 of 25 passes on any roll up to 25. Value2
	/// then goes to ChangeValueModifier.
	/// </summary>
	public static void Critical(SortedSkill skill)
	{
		bool activated = false;
		if (skill.Item.Skill.EffectCount > 0)
		{
			activated = true;
		}
		else if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP && Singleton<CombatInfo>.Instance.Match.Type != MatchType.Spectate)
		{
			var rand = Utilities.GetRandom(0, 100);
			if (rand <= skill.Item.Skill.Secondary.Value1)
			{
				activated = true;
			}
		}

		if (activated)
		{
			skill.Item.Skill.ChangeValueModifier((int)skill.Item.Skill.Secondary.Value2);
			skill.Order = 2;
			skill.Item.Skill.EffectActive = true;
		}
	}

	/// <summary>
	/// Returns extra copies for the caller to add, each with Order 2 and a new CombatSkill sharing
	/// the index and Skill. The count is EffectCount in PvP and Spectate, and otherwise random with
	/// Value1 + 1 as the upper bound. A count of 0 gives an empty list, but the skill is still
	/// marked active.
	/// </summary>
	public static List<SortedSkill> Combo(SortedSkill skill)
	{
		int count = skill.Item.Skill.EffectCount;
		if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP && Singleton<CombatInfo>.Instance.Match.Type != MatchType.Spectate)
		{
			count = Utilities.GetRandom(0, (int)skill.Item.Skill.Secondary.Value1 + 1);
		}

		var added = new List<SortedSkill>();
		skill.Item.Skill.EffectActive = true;
		skill.Order = 2;

		for (int i = 0; i < count; i++)
		{
			added.Add(new SortedSkill(2, new CombatSkill(skill.Item.Index, skill.Item.Skill)));
		}

		return added;
	}

	public static void Transition(List<SortedSkill> skills, SortedSkill current)
	{
		for (int i = 0; i < skills.Count; i++)
		{
		}
		current.Item.Skill.EffectActive = true;
	}

	/// <summary>
	/// Returns true without activating when the reduction reaches Value: with Value 5, a reduction
	/// of 7 returns true, while 3 returns false and activates. A null skill returns false.
	/// </summary>
	public static bool Harden(Skill skill, int reduction)
	{
		if (skill == null)
		{
			return false;
		}
		if (reduction >= skill.Value)
		{
			return true;
		}

		skill.EffectActive = true;
		return false;
	}

	/// <summary>
	/// Unlike Hold, Stun and Counter, Stamina and Overload check neither EffectActive nor the
	/// secondary's type.
	/// </summary>
	public static void Stamina(Skill skill, ResultEffects affectedEffects)
	{
		var effect = new ResultEffects();
		effect.Stamina += (int)skill.Secondary.Value1;
		affectedEffects.Combine(effect);
		skill.EffectActive = true;
	}

	/// <summary>
	/// Takes the offense skill with the highest Value, the last one on ties, so offense must not be
	/// empty. A roll is made only when that skill outvalues this one. Once activated, the gap goes
	/// to ChangeValueModifier, so 8 against 5 passes 3.
	/// </summary>
	public static void Evade(Skill skill, List<SortedSkill> offense)
	{
		SortedSkill strongest = offense[0];
		for (int i = 0; i < offense.Count; i++)
		{
			if (offense[i].Item.Skill.Value >= strongest.Item.Skill.Value)
			{
				strongest = offense[i];
			}
		}

		bool activated = false;
		if (skill.EffectCount > 0)
		{
			activated = true;
		}
		else if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP && Singleton<CombatInfo>.Instance.Match.Type != MatchType.Spectate)
		{
			if (strongest.Item.Skill.Value > skill.Value)
			{
				var rand = Utilities.GetRandom(0, 100);
				if (rand <= skill.Secondary.Value1)
				{
					activated = true;
				}
			}
		}

		if (activated)
		{
			if (skill.Value < strongest.Item.Skill.Value)
			{
				var change = strongest.Item.Skill.Value - skill.Value;
				skill.ChangeValueModifier(change);
			}
			skill.EffectActive = true;
		}
	}

	public static void Overload(Skill skill, ResultEffects affectedEffects)
	{
		var effect = new ResultEffects();
		effect.Overload += (int)skill.Secondary.Value1;
		affectedEffects.Combine(effect);
		skill.EffectActive = true;
	}

	/// <summary>
	/// Hold adds Value1 to the Overload amount, not to a separate field.
	/// </summary>
	public static void Hold(Skill skill, ResultEffects affectedEffects)
	{
		var sec = skill.Secondary;
		if (sec == null)
		{
			return;
		}
		if (sec.Attribute != SecondaryType.Hold)
		{
			return;
		}
		if (skill.EffectActive)
		{
			return;
		}

		var effect = new ResultEffects();
		effect.Overload += (int)sec.Value1;
		affectedEffects.Combine(effect);
		skill.EffectActive = true;
	}

	public static void CleanHit(SortedSkill skill)
	{
		skill.Item.Skill.ChangeValueModifier(skill.Item.Skill.Value);
		skill.Order = 3;
		skill.Item.Skill.EffectActive = true;
	}

	public static void Stun(Skill skill, ResultEffects affectedEffects)
	{
		var sec = skill.Secondary;
		if (sec == null)
		{
			return;
		}
		if (sec.Attribute != SecondaryType.Stun)
		{
			return;
		}
		if (skill.EffectActive)
		{
			return;
		}

		var effect = new ResultEffects();
		effect.Stun += (int)sec.Value1;
		affectedEffects.Combine(effect);
		skill.EffectActive = true;
	}

	public static void Counter(Skill skill, ResultEffects affectedEffects)
	{
		var sec = skill.Secondary;
		if (sec == null)
		{
			return;
		}
		if (sec.Attribute != SecondaryType.Counter)
		{
			return;
		}
		if (skill.EffectActive)
		{
			return;
		}

		var effect = new ResultEffects();
		effect.Counter += (int)sec.Value1;
		affectedEffects.Combine(effect);
		skill.EffectActive = true;
	}

	/// <summary>
	/// Activates only when there is a Submission secondary and damage is at least BaseValue. The
	/// merged ResultEffects stays at its defaults, so no submission flag is set here.
	/// </summary>
	public static void Submission(Skill skill, ResultEffects effectedEffects, int damage)
	{
		if (skill.EffectActive)
		{
			return;
		}

		ResultEffects changes = new ResultEffects();
		if (skill.HasSecondary(SecondaryType.Submission) && damage >= skill.BaseValue)
		{
			effectedEffects.Combine(changes);
			skill.EffectActive = true;
		}
	}

	/// <summary>
	/// Same test as Submission, with a Knockout secondary.
	/// </summary>
	public static void Knockout(Skill skill, ResultEffects effectedEffects, int damage)
	{
		if (skill.EffectActive)
		{
			return;
		}

		ResultEffects changes = new ResultEffects();
		if (skill.HasSecondary(SecondaryType.Knockout) && damage >= skill.BaseValue)
		{
			effectedEffects.Combine(changes);
			skill.EffectActive = true;
		}
	}

	/// <summary>
	/// Accepts Takedown and Standup secondaries. The position changes only when takedowns are
	/// allowed, but the skill is marked active either way.
	/// </summary>
	public static void Takedown(Skill skill, ResultEffects attacker, ResultEffects defender)
	{
		if (skill == null)
		{
			return;
		}
		var sec = skill.Secondary;
		if (sec == null)
		{
			return;
		}
		if (sec.Attribute != SecondaryType.Takedown && sec.Attribute != SecondaryType.Standup)
		{
			return;
		}
		if (Singleton<CombatInfo>.Instance.Info.AllowTakedown)
		{
			ChangePosition(skill, attacker, defender);
		}

		skill.EffectActive = true;
	}

	/// <summary>
	/// Value1 is read as a CagePosition given to the defender, with the attacker taking its flip;
	/// Sweep mirrors this. SetPosition stores a None value too, unlike ChangePosition.
	/// </summary>
	public static void DefenseTransition(Skill skill, ResultEffects attacker, ResultEffects defender)
	{
		if (skill == null)
		{
			return;
		}
		var sec = skill.Secondary;
		if (sec == null)
		{
			return;
		}
		if (sec.Attribute != SecondaryType.DefenseTransition)
		{
			return;
		}

		var pos = (CagePosition)sec.Value1;
		attacker.SetPosition(pos.FlipPosition());
		defender.SetPosition(pos);
		skill.EffectActive = true;
	}

	public static void Sweep(Skill skill, ResultEffects attacker, ResultEffects defender)
	{
		if (skill == null)
		{
			return;
		}
		var sec = skill.Secondary;
		if (sec == null)
		{
			return;
		}
		if (sec.Attribute != SecondaryType.Sweep)
		{
			return;
		}

		var pos = (CagePosition)sec.Value1;
		attacker.SetPosition(pos);
		defender.SetPosition(pos.FlipPosition());
		skill.EffectActive = true;
	}

	/// <summary>
	/// Goes through Combine, so a CagePosition.None from Value1 leaves both positions unchanged.
	/// </summary>
	public static void ChangePosition(Skill skill, ResultEffects attacker, ResultEffects defender)
	{
		ResultEffects left = new ResultEffects();
		ResultEffects right = new ResultEffects();

		CagePosition pos = (CagePosition)skill.Secondary.Value1;
		left.SetPosition(pos);
		right.SetPosition(pos.FlipPosition());

		attacker.Combine(left);
		defender.Combine(right);
	}
}
