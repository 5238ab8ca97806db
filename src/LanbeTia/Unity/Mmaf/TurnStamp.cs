/*
 * Records every CruncherResult produced during one turn and turns them into per-turn statistics
 * for two fighters. Results are appended in order through AddResult, and the query methods read
 * them back. The query methods give the final move, the final cage position, who opened on
 * offence, and damage and block totals. The stat methods take a left and a right FighterStamp and
 * add this turn's counts into them. Left is the player side and right is the opponent: a result
 * with PlayerIsOffence credits its offence to left. The stat methods add rather than assign, so
 * calling one twice for the same turn counts the turn twice.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System.Collections.Generic;
	using UnityEngine;

	public class TurnStamp
	{
		/// <summary>
		/// Ordered as the results were added. The last entry is treated as the turn's outcome.
		/// </summary>
		public List<CruncherResult> Results;

		public TurnStamp()
		{
			Results = new List<CruncherResult>();
		}

		/// <summary>
		/// Requires at least one result. Prefers the last result's offence skill. If that is null,
		/// it scans from the start and returns the earliest non-null one, not the latest. It
		/// returns null when no result has an offence skill.
		/// </summary>
		public Skill GetFinalMove()
		{
			var offensiveMove = Results[Results.Count - 1].EndOffence();
			if (offensiveMove == null)
			{
				for (int i = 0; i < Results.Count; i++)
				{
					offensiveMove = Results[i].EndOffence();
					if (offensiveMove != null)
					{
						break;
					}
				}
			}

			return offensiveMove;
		}

		/// <summary>
		/// Same search as GetFinalMove, but only when the player is on offence in the last result.
		/// Otherwise it returns null even if the player attacked earlier in the turn.
		/// </summary>
		public Skill GetPlayerFinalMove()
		{
			if (Results.Last().PlayerIsOffence)
			{
				var offensiveMove = Results[Results.Count - 1].EndOffence();
				if (offensiveMove == null)
				{
					for (int i = 0; i < Results.Count; i++)
					{
						offensiveMove = Results[i].EndOffence();
						if (offensiveMove != null)
						{
							break;
						}
					}
				}

				return offensiveMove;
			}

			return null;
		}

		/// <summary>
		/// Position is read from PlayerEffects, so it is from the left fighter's point of view. A
		/// null last entry falls back to the first non-null result. An empty turn gives
		/// CagePosition.None.
		/// </summary>
		public CagePosition GetFinalPosition()
		{
			if (Results.Count > 0)
			{
				var result = Results[Results.Count - 1];
				if (result == null)
				{
					Debug.Log("Move NULL - Result Count : " + Results.Count);

					for (int i = 0; i < Results.Count; i++)
					{
						result = Results[i];
						if (result != null)
						{
							break;
						}
					}
				}

				return result.PlayerEffects.Position;
			}

			return CagePosition.None;
		}

		/// <summary>
		/// The first result decides who opened the turn. An empty turn defaults to left, that is,
		/// the player.
		/// </summary>
		public bool IsLeftOffense()
		{
			if (Results.Count > 0)
			{
				return Results[0].PlayerIsOffence;
			}

			return true;
		}

		public void AddResult(CruncherResult result)
		{
			Results.Add(result);
		}

		/// <summary>
		/// Player end skills in result order. Duplicates are kept, and results without a player
		/// skill are skipped.
		/// </summary>
		public List<Skill> GetMoves()
		{
			var skills = new List<Skill>();
			Skill skill;
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].PlayerEndSkill != null)
				{
					skill = Results[i].PlayerEndSkill.Skill;
					skills.Add(skill);
				}
			}

			return skills;
		}

		/// <summary>
		/// Counts distinct CombatSkill.Index values, so reusing the same chosen slot several times
		/// counts once. Example: indexes 0, 2, 0 give 2.
		/// </summary>
		public int LeftMovesUsed()
		{
			var indexes = new List<int>();
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].PlayerEndSkill != null && !indexes.Contains(Results[i].PlayerEndSkill.Index))
				{
					indexes.Add(Results[i].PlayerEndSkill.Index);
				}
			}

			return indexes.Count;
		}

		/// <summary>
		/// Only strikes count. The attacker gets a strike dealt for each one, and a strike landed
		/// when the defender took damage above zero.
		/// </summary>
		public void Strikes(FighterStamp left, FighterStamp right)
		{
			Skill skill;
			for (int i = 0; i < Results.Count; i++)
			{
				skill = Results[i].EndOffence();
				if (skill != null && skill.IsStrike())
				{
					if (Results[i].PlayerIsOffence)
					{
						left.StrikesDealt++;
						if (Results[i].GetDefenseDamage() > 0)
						{
							left.StrikesLanded++;
						}
					}
					else if (!Results[i].PlayerIsOffence)
					{
						right.StrikesDealt++;
						if (Results[i].GetDefenseDamage() > 0)
						{
							right.StrikesLanded++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sums damage taken per side across the turn and subtracts it from that side's health. A
		/// negative sum is treated as zero, so health is never raised here.
		/// </summary>
		public void HealthTotal(FighterStamp left, FighterStamp right)
		{
			int leftTotal = 0;
			int rightTotal = 0;
			for (int i = 0; i < Results.Count; i++)
			{
				leftTotal += Results[i].PlayerDamage;
				rightTotal += Results[i].OpponentDamage;
			}

			left.HealthTotal -= Mathf.Max(leftTotal, 0);
			right.HealthTotal -= Mathf.Max(rightTotal, 0);
		}

		/// <summary>
		/// Credits the defender of each strike, and only when a defence skill was actually played.
		/// The defence counts as a success when it brought the defender's damage to exactly zero.
		/// </summary>
		public void StrikeDefense(FighterStamp left, FighterStamp right)
		{
			Skill skill;
			for (int i = 0; i < Results.Count; i++)
			{
				skill = Results[i].EndOffence();
				if (skill != null && skill.IsStrike())
				{
					if (Results[i].PlayerIsOffence)
					{
						//Defense Opoprtunity
						if (Results[i].EndDefence() != null)
						{
							right.StrikeDefenseAttempt++;
							if (Results[i].GetDefenseDamage() == 0)
							{
								right.StrikeDefenseSuccess++;
							}
						}
					}
					else
					{
						if (Results[i].EndDefence() != null)
						{
							left.StrikeDefenseAttempt++;
							if (Results[i].GetDefenseDamage() == 0)
							{
								left.StrikeDefenseSuccess++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The attacker's takedown counts as dealt when the skill carries the Takedown secondary,
		/// and as landed when that secondary is active. The defender's side is only counted when
		/// its skill's Takedown secondary is active.
		/// </summary>
		public void Takedowns(FighterStamp left, FighterStamp right)
		{
			Skill offensiveSkill, defensiveSkill;
			for (int i = 0; i < Results.Count; i++)
			{
				offensiveSkill = Results[i].EndOffence();
				defensiveSkill = Results[i].EndDefence();
				if (Results[i].PlayerIsOffence)
				{
					if (offensiveSkill != null && offensiveSkill.HasSecondary(SecondaryType.Takedown))
					{
						left.TakedownsDealt++;
						if (offensiveSkill.HasActiveSecondary(SecondaryType.Takedown))
						{
							left.TakedownsLanded++;
						}
					}

					if (defensiveSkill != null && defensiveSkill.HasActiveSecondary(SecondaryType.Takedown))
					{
						right.TakedownsDealt++;
						if (defensiveSkill.HasActiveSecondary(SecondaryType.Takedown))
						{
							right.TakedownsLanded++;
						}
					}
				}
				else
				{
					if (offensiveSkill != null && offensiveSkill.HasSecondary(SecondaryType.Takedown))
					{
						right.TakedownsDealt++;
						if (offensiveSkill.HasActiveSecondary(SecondaryType.Takedown))
						{
							right.TakedownsLanded++;
						}
					}

					if (defensiveSkill != null && defensiveSkill.HasActiveSecondary(SecondaryType.Takedown))
					{
						left.TakedownsDealt++;
						if (defensiveSkill.HasActiveSecondary(SecondaryType.Takedown))
						{
							left.TakedownsLanded++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gathers, per side, the distinct end skills carrying the given secondary. Skills are
		/// compared by Id, so repeats within the turn appear once.
		/// </summary>
		private Tuple<List<Skill>, List<Skill>> SecondariesUsed(FighterStamp left, FighterStamp right, SecondaryType type)
		{
			var leftValues = new List<Skill>();
			var rightValues = new List<Skill>();
			CombatSkill playerskill, opponentSkill;
			for (int i = 0; i < Results.Count; i++)
			{
				playerskill = Results[i].PlayerEndSkill;
				opponentSkill = Results[i].OpponentEndSkill;

				if (playerskill != null && playerskill.Skill.HasSecondary(type))
				{
					if (leftValues.FindAll(s => s.Id == playerskill.Skill.Id).Count == 0)
					{
						leftValues.Add(playerskill.Skill);
					}
				}

				if (opponentSkill != null && opponentSkill.Skill.HasSecondary(type))
				{
					if (rightValues.FindAll(s => s.Id == opponentSkill.Skill.Id).Count == 0)
					{
						rightValues.Add(opponentSkill.Skill);
					}
				}
			}

			return new Tuple<List<Skill>, List<Skill>>(leftValues, rightValues);
		}

		/// <summary>
		/// Counts offence skills with this secondary that met a defence skill. Each one is credited
		/// to the defender: right when the player attacked, left otherwise.
		/// </summary>
		private Tuple<int, int> SecondaryBlocked(FighterStamp left, FighterStamp right, SecondaryType type)
		{
			int leftValue = 0;
			int rightValue = 0;
			Skill offensiveSkill, defensiveskill;
			for (int i = 0; i < Results.Count; i++)
			{
				offensiveSkill = Results[i].EndOffence();
				defensiveskill = Results[i].EndDefence();
				if (offensiveSkill != null && offensiveSkill.HasSecondary(type))
				{
					if (defensiveskill != null)
					{
						if (Results[i].PlayerIsOffence)
						{
							rightValue++;
						}
						else
						{
							leftValue++;
						}
					}
				}
			}

			return new Tuple<int, int>(leftValue, rightValue);
		}

		/// <summary>
		/// Sums Reduction for results where the defence skill carries this secondary and an offence
		/// was played. The sum is credited to the defending side.
		/// </summary>
		private Tuple<int, int> SecondaryDefences(FighterStamp left, FighterStamp right, SecondaryType type)
		{
			int leftValue = 0;
			int rightValue = 0;
			Skill defensiveSkill, offensiveSkil;
			for (int i = 0; i < Results.Count; i++)
			{
				offensiveSkil = Results[i].EndOffence();
				defensiveSkill = Results[i].EndDefence();
				if (defensiveSkill != null && defensiveSkill.HasSecondary(type))
				{
					if (offensiveSkil != null)
					{
						if (Results[i].PlayerIsOffence)
						{
							rightValue += Results[i].Reduction;
						}
						else
						{
							leftValue += Results[i].Reduction;
						}
					}
				}
			}
			return new Tuple<int, int>(leftValue, rightValue);
		}

		/// <summary>
		/// Damage dealt through this secondary is credited to the dealer. Defence damage, taken by
		/// the defender, goes to the attacker when the offence skill has the secondary. Offence
		/// damage, taken by the attacker, goes to the defender when the defence skill has it.
		/// </summary>
		private Tuple<int, int> SecondaryDamages(FighterStamp left, FighterStamp right, SecondaryType type)
		{
			int leftValue = 0;
			int rightValue = 0;
			int defenceDamage, offenceDamage;
			for (int i = 0; i < Results.Count; i++)
			{
				defenceDamage = Results[i].GetDefenseDamage();
				offenceDamage = Results[i].GetOffenseDamage();
				if (defenceDamage > 0 && Results[i].EndOffence().HasSecondary(type))
				{
					if (Results[i].PlayerIsOffence)
					{
						leftValue += defenceDamage;
					}
					else
					{
						rightValue += defenceDamage;
					}
				}

				if (offenceDamage > 0 && Results[i].EndDefence().HasSecondary(type))
				{
					if (Results[i].PlayerIsOffence)
					{
						rightValue += offenceDamage;
					}
					else
					{
						leftValue += offenceDamage;
					}
				}
			}

			return new Tuple<int, int>(leftValue, rightValue);
		}

		/// <summary>
		/// Mirror of SecondaryDamages. Each amount is credited to the side that received the damage
		/// instead of the side that dealt it.
		/// </summary>
		private Tuple<int, int> SecondaryTakens(FighterStamp left, FighterStamp right, SecondaryType type)
		{
			int leftValue = 0;
			int rightValue = 0;
			int defenceDamage, offenceDamage;
			for (int i = 0; i < Results.Count; i++)
			{
				defenceDamage = Results[i].GetDefenseDamage();
				offenceDamage = Results[i].GetOffenseDamage();
				if (defenceDamage > 0 && Results[i].EndOffence().HasSecondary(type))
				{
					if (Results[i].PlayerIsOffence)
					{
						rightValue += defenceDamage;
					}
					else
					{
						leftValue += defenceDamage;
					}
				}

				if (offenceDamage > 0 && Results[i].EndDefence().HasSecondary(type))
				{
					if (Results[i].PlayerIsOffence)
					{
						leftValue += offenceDamage;
					}
					else
					{
						rightValue += offenceDamage;
					}
				}
			}

			return new Tuple<int, int>(leftValue, rightValue);
		}

		/// <summary>
		/// Counts each side's end skills with this secondary in results where the defender took
		/// damage. Both sides are tested against the same GetDefenseDamage value.
		/// </summary>
		private Tuple<int, int> SecondaryHits(FighterStamp left, FighterStamp right, SecondaryType type)
		{
			int leftValue = 0;
			int rightValue = 0;
			Skill skill;
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].PlayerEndSkill != null)
				{
					skill = Results[i].PlayerEndSkill.Skill;
					if (skill != null && skill.HasSecondary(type) && Results[i].GetDefenseDamage() > 0)
					{
						leftValue++;
					}
				}

				if (Results[i].OpponentEndSkill != null)
				{
					skill = Results[i].OpponentEndSkill.Skill;
					if (skill != null && skill.HasSecondary(type) && Results[i].GetDefenseDamage() > 0)
					{
						rightValue++;
					}
				}
			}

			return new Tuple<int, int>(leftValue, rightValue);
		}

		/// <summary>
		/// Sums GetSecondaryValue for each active secondary, per side. For Hold, each side's total
		/// is clamped to 0 to 3. Example: two active holds with Value1 of 2 sum to 4, and the clamp
		/// records 3.
		/// </summary>
		private Tuple<int, int> SecondaryValues(FighterStamp left, FighterStamp right, SecondaryType type)
		{
			int leftValue = 0;
			int rightValue = 0;
			Skill skill;
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].PlayerEndSkill != null)
				{
					skill = Results[i].PlayerEndSkill.Skill;
					if (skill != null && skill.HasActiveSecondary(type))
					{
						leftValue += GetSecondaryValue(skill, Results[i]);
					}
				}

				if (Results[i].OpponentEndSkill != null)
				{
					skill = Results[i].OpponentEndSkill.Skill;
					if (skill != null && skill.HasActiveSecondary(type))
					{
						rightValue += GetSecondaryValue(skill, Results[i]);
					}
				}
			}

			if (type == SecondaryType.Hold)
			{
				leftValue = Mathf.Clamp(leftValue, 0, 3);
				rightValue = Mathf.Clamp(rightValue, 0, 3);
			}

			return new Tuple<int, int>(leftValue, rightValue);
		}

		/// <summary>
		/// The switch reads the skill's own Secondary.Attribute, not the type being tallied. Hold
		/// yields Value1 truncated to int, Critical yields 1, and every other attribute yields 0.
		/// </summary>
		private int GetSecondaryValue(Skill skill, CruncherResult result)
		{
			switch (skill.Secondary.Attribute)
			{
				case SecondaryType.Hold:
					return (int)skill.Secondary.Value1;
				case SecondaryType.Critical:
					return 1;
				default:
					return 0;
			}
		}

		/// <summary>
		/// One count per result in which that side's end skill has the given secondary active.
		/// </summary>
		private Tuple<int, int> SecondaryTriggered(FighterStamp left, FighterStamp right, SecondaryType type)
		{
			int leftValue = 0;
			int rightValue = 0;
			CombatSkill skill;
			for (int i = 0; i < Results.Count; i++)
			{
				skill = Results[i].PlayerEndSkill;
				if (skill != null && skill.Skill != null && skill.Skill.HasActiveSecondary(type))
				{
					leftValue++;
				}

				skill = Results[i].OpponentEndSkill;
				if (skill != null && skill.Skill != null && skill.Skill.HasActiveSecondary(type))
				{
					rightValue++;
				}
			}

			return new Tuple<int, int>(leftValue, rightValue);
		}

		/// <summary>
		/// Credits each skill that targets the body part to the fighter who used it. The offence
		/// skill goes to the attacker and the defence skill to the defender.
		/// </summary>
		private Tuple<int, int> TargetCount(FighterStamp left, FighterStamp right, BodyPart part)
		{
			int leftCount = 0;
			int rightCount = 0;
			Skill offense, defense;
			for (int i = 0; i < Results.Count; i++)
			{
				offense = Results[i].EndOffence();
				defense = Results[i].EndDefence();
				if (Results[i].PlayerIsOffence)
				{
					if (offense != null && offense.HasTarget(part))
					{
						leftCount++;
					}

					if (defense != null && defense.HasTarget(part))
					{
						rightCount++;
					}
				}
				else
				{
					if (offense != null && offense.HasTarget(part))
					{
						rightCount++;
					}

					if (defense != null && defense.HasTarget(part))
					{
						leftCount++;
					}
				}
			}

			return new Tuple<int, int>(leftCount, rightCount);
		}

		/// <summary>
		/// Looks only at the turn's final position, so at most one side gets 1. Left scores when
		/// the final position matches. Right scores when the flipped position matches, which is the
		/// same spot seen from the opponent's side.
		/// </summary>
		private Tuple<int, int> PositionCount(FighterStamp left, FighterStamp right, CagePosition position)
		{
			int leftCount = 0;
			int rightCount = 0;
			var finalPos = GetFinalPosition();
			if (finalPos == position)
			{
				leftCount++;
			}
			else if (finalPos.FlipPosition() == position)
			{
				rightCount++;
			}

			return new Tuple<int, int>(leftCount, rightCount);
		}

		/// <summary>
		/// The MovesUsed objective computes every secondary statistic, including Takens and the
		/// used-skill lists. Any other objective computes only its own statistic.
		/// </summary>
		public void StatsBySecondaries(FighterStamp left, FighterStamp right, SparringObjectiveType type)
		{
			if (type == SparringObjectiveType.MovesUsed)
			{
				CalculateAllSecondaryStats(left, right);
			}
			else
			{
				CalculateSecondaryStat(left, right, type);
			}
		}

		private void CalculateSecondaryStat(FighterStamp left, FighterStamp right, SparringObjectiveType type)
		{
			// Each statistic is computed once per SecondaryType value and stored under that
			// secondary.
			var values = Utilities.GetValues<SecondaryType>();
			var leftStats = left.StatsBySecondaries;
			var rightStats = right.StatsBySecondaries;
			Tuple<int, int> stats;
			Tuple<List<Skill>, List<Skill>> skills;
			for (int i = 0; i < values.Count; i++)
			{
				switch (type)
				{
					case SparringObjectiveType.MovesUsed:
						skills = SecondariesUsed(left, right, values[i]);
						stats = new Tuple<int, int>(skills.A.Count, skills.B.Count);
						SetSecondaries(leftStats, rightStats, SecondaryInfoType.MovesUsed, values[i], stats);
						break;
					case SparringObjectiveType.DamageDefended:
						stats = SecondaryDefences(left, right, values[i]);
						SetSecondaries(leftStats, rightStats, SecondaryInfoType.DamageDefended, values[i], stats);
						break;
					case SparringObjectiveType.DamageBlocked:
						stats = SecondaryBlocked(left, right, values[i]);
						SetSecondaries(leftStats, rightStats, SecondaryInfoType.DamageBlocked, values[i], stats);
						break;
					case SparringObjectiveType.DamageDealt:
						stats = SecondaryDamages(left, right, values[i]);
						SetSecondaries(leftStats, rightStats, SecondaryInfoType.DamageDealt, values[i], stats);
						break;
					case SparringObjectiveType.OffenceHit:
						stats = SecondaryHits(left, right, values[i]);
						SetSecondaries(leftStats, rightStats, SecondaryInfoType.OffenceHit, values[i], stats);
						break;
					case SparringObjectiveType.SecondaryValue:
						stats = SecondaryValues(left, right, values[i]);
						SetSecondaries(leftStats, rightStats, SecondaryInfoType.SecondaryValue, values[i], stats);
						break;
					case SparringObjectiveType.SecondaryTriggered:
						stats = SecondaryTriggered(left, right, values[i]);
						SetSecondaries(leftStats, rightStats, SecondaryInfoType.SecondaryTriggered, values[i], stats);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Runs every tally for each SecondaryType value and stores them all. Used skills are
		/// stored as lists, and their counts are stored as the MovesUsed stat.
		/// </summary>
		private void CalculateAllSecondaryStats(FighterStamp left, FighterStamp right)
		{
			var leftStats = left.StatsBySecondaries;
			var rightStats = right.StatsBySecondaries;
			var values = Utilities.GetValues<SecondaryType>();
			Tuple<List<Skill>, List<Skill>> skills;
			Tuple<int, int> defences, blocks, damages, takens, hits, secondaries, tritggers;
			for (int i = 0; i < values.Count; i++)
			{
				skills = SecondariesUsed(left, right, values[i]);
				var moves = new Tuple<int, int>(skills.A.Count, skills.B.Count);

				defences = SecondaryDefences(left, right, values[i]);
				blocks = SecondaryBlocked(left, right, values[i]);
				damages = SecondaryDamages(left, right, values[i]);
				takens = SecondaryTakens(left, right, values[i]);
				hits = SecondaryHits(left, right, values[i]);
				secondaries = SecondaryValues(left, right, values[i]);
				tritggers = SecondaryTriggered(left, right, values[i]);

				SetSecondaries(leftStats, rightStats, values[i], skills);
				SetSecondaries(leftStats, rightStats, SecondaryInfoType.MovesUsed, values[i], moves);
				SetSecondaries(leftStats, rightStats, SecondaryInfoType.DamageDefended, values[i], defences);
				SetSecondaries(leftStats, rightStats, SecondaryInfoType.DamageBlocked, values[i], blocks);
				SetSecondaries(leftStats, rightStats, SecondaryInfoType.DamageDealt, values[i], damages);
				SetSecondaries(leftStats, rightStats, SecondaryInfoType.Takens, values[i], takens);
				SetSecondaries(leftStats, rightStats, SecondaryInfoType.OffenceHit, values[i], hits);
				SetSecondaries(leftStats, rightStats, SecondaryInfoType.SecondaryValue, values[i], secondaries);
				SetSecondaries(leftStats, rightStats, SecondaryInfoType.SecondaryTriggered, values[i], tritggers);
			}
		}

		/// <summary>
		/// Each value is added under its specific secondary and also under None, which acts as the
		/// running total across secondaries. The highest single-turn value is updated the same way.
		/// The None entry is skipped when the secondary is None itself, so it is not added twice.
		/// Example: Hold with (2, 1) adds 2 to left and 1 to right under both Hold and None.
		/// </summary>
		private void SetSecondaries(SecondaryInfo left, SecondaryInfo right, SecondaryInfoType type, SecondaryType secondary, Tuple<int,int> values)
		{
			left.AddStat(type, values.A, secondary);
			right.AddStat(type, values.B, secondary);
			if (secondary != SecondaryType.None)
			{
				left.AddStat(type, values.A, SecondaryType.None);
				right.AddStat(type, values.B, SecondaryType.None);
			}

			// Set highest
			var leftHighest = left.GetHighestStat(type, secondary);
			var rightHighest = right.GetHighestStat(type, secondary);
			left.SetHighestStat(type, Mathf.Max(leftHighest, values.A), secondary);
			right.SetHighestStat(type, Mathf.Max(rightHighest, values.B), secondary);
			if (secondary != SecondaryType.None)
			{
				// Set None Highest values
				leftHighest = left.GetHighestStat(type, SecondaryType.None);
				rightHighest = right.GetHighestStat(type, SecondaryType.None);
				left.SetHighestStat(type, Mathf.Max(leftHighest, values.A), SecondaryType.None);
				right.SetHighestStat(type, Mathf.Max(rightHighest, values.B), SecondaryType.None);
			}
		}

		/// <summary>
		/// Stores the used-skill lists under the specific secondary and, unless it is None, under
		/// None as well.
		/// </summary>
		private void SetSecondaries(SecondaryInfo left, SecondaryInfo right, SecondaryType secondary, Tuple<List<Skill>, List<Skill>> values)
		{
			left.SetUsedSkills(values.A, secondary);
			right.SetUsedSkills(values.B, secondary);

			if (secondary != SecondaryType.None)
			{
				left.SetUsedSkills(values.A, SecondaryType.None);
				right.SetUsedSkills(values.B, SecondaryType.None);
			}
		}

		public void Targets(FighterStamp left, FighterStamp right)
		{
			var values = Utilities.GetValues<BodyPart>();
			Tuple<int, int> results;
			// Starts at 1, skipping the first value returned by GetValues.
			for (int i = 1; i < values.Count; i++)
			{
				results = TargetCount(left, right, values[i]);
				left.Targets[values[i]] += results.A;
				right.Targets[values[i]] += results.B;
			}
		}

		public void CagePositions(FighterStamp left, FighterStamp right)
		{
			var values = Utilities.GetValues<CagePosition>();
			Tuple<int, int> results;
			// Starts at 1, skipping the first value returned by GetValues, so each other position
			// is checked against the final position.
			for (int i = 1; i < values.Count; i++)
			{
				results = PositionCount(left, right, values[i]);
				left.CagePositions[values[i]] += results.A;
				right.CagePositions[values[i]] += results.B;
			}
		}

		/// <summary>
		/// Each distinct skill, compared by GetSkillId of its Move Id, is charged once per side no
		/// matter how often it was used. Example: the same jab used twice with Stamina 3 adds 3.
		/// </summary>
		public void StaminaUsed(FighterStamp left, FighterStamp right)
		{
			var leftSkills = new List<Skill>();
			var rightSkills = new List<Skill>();
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].PlayerEndSkill != null)
				{
					var skillId = Results[i].PlayerEndSkill.Skill.Move.Id.GetSkillId();
					var result = leftSkills.Find(s => s.Move.Id.GetSkillId() == skillId);
					if (result == null)
					{
						leftSkills.Add(Results[i].PlayerEndSkill.Skill);
					}
				}

				if (Results[i].OpponentEndSkill != null)
				{
					var skillId = Results[i].OpponentEndSkill.Skill.Move.Id.GetSkillId();
					var result = rightSkills.Find(s => s.Move.Id.GetSkillId() == skillId);
					if (result == null)
					{
						rightSkills.Add(Results[i].OpponentEndSkill.Skill);
					}
				}
			}

			int leftStamina = 0;
			int rightStamina = 0;
			leftSkills.ForEach(p => leftStamina += p.Stamina);
			rightSkills.ForEach(o => rightStamina += o.Stamina);
			left.StaminaUsed += leftStamina;
			right.StaminaUsed += rightStamina;

			// Keeps the largest single-turn stamina spend seen so far.
			left.StaminaUsedHighest = Mathf.Max(left.StaminaUsedHighest, leftStamina);
			right.StaminaUsedHighest = Mathf.Max(right.StaminaUsedHighest, rightStamina);
		}

		/// <summary>
		/// Iterates the fixed list ResultEffects.Weaknesses, not every BodyPart.
		/// </summary>
		public void Weaknesses(FighterStamp left, FighterStamp right)
		{
			var values = ResultEffects.Weaknesses;
			Tuple<int, int> results;
			for (int i = 0; i < values.Count; i++)
			{
				results = WeaknessCount(left, right, values[i]);
				left.Weaknesses[values[i]] += results.A;
				right.Weaknesses[values[i]] += results.B;
			}
		}

		/// <summary>
		/// Sums the weakness counts each side's effects report for this body part across all
		/// results.
		/// </summary>
		public Tuple<int, int> WeaknessCount(FighterStamp left, FighterStamp right, BodyPart part)
		{
			int leftCount = 0;
			int rightCount = 0;
			for (int i = 0; i < Results.Count; i++)
			{
				leftCount += Results[i].PlayerEffects.GetWeaknessCount(part);
				rightCount += Results[i].OpponentEffects.GetWeaknessCount(part);
			}

			return new Tuple<int, int>(leftCount, rightCount);
		}

		/// <summary>
		/// Submission is tested before Knockout, so a skill with both active counts only as a
		/// submission. Either one counts as defended when the defender's effects do not report
		/// KOSuccess.
		/// </summary>
		public void CombatMinigames(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].EndOffence() != null)
				{
					if (Results[i].PlayerIsOffence)
					{
						if (Results[i].EndOffence().HasActiveSecondary(SecondaryType.Submission))
						{
							left.SubmissionPerformed++;
							if (!Results[i].OpponentEffects.KOSuccess)
							{
								right.SubmissionDefended++;
							}
						}
						else if (Results[i].EndOffence().HasActiveSecondary(SecondaryType.Knockout))
						{
							left.KoPerformed++;
							if (!Results[i].OpponentEffects.KOSuccess)
							{
								right.KoDefended++;
							}
						}
					}
					else
					{
						if (Results[i].EndOffence().HasActiveSecondary(SecondaryType.Submission))
						{
							right.SubmissionPerformed++;
							if (!Results[i].PlayerEffects.KOSuccess)
							{
								left.SubmissionDefended++;
							}
						}
						else if (Results[i].EndOffence().HasActiveSecondary(SecondaryType.Knockout))
						{
							right.KoPerformed++;
							if (!Results[i].PlayerEffects.KOSuccess)
							{
								left.KoDefended++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses &gt;= so an equal hit still overwrites the value. Each attacker keeps the largest
		/// defence damage seen across turns.
		/// </summary>
		public void BiggestHit(FighterStamp left, FighterStamp right)
		{
			int damage;
			for (int i = 0; i < Results.Count; i++)
			{
				damage = Results[i].GetDefenseDamage();
				if (Results[i].PlayerIsOffence)
				{
					if (damage >= left.BiggestHit)
					{
						left.BiggestHit = damage;
					}
				}
				else
				{
					if (damage >= right.BiggestHit)
					{
						right.BiggestHit = damage;
					}
				}
			}
		}

		/// <summary>
		/// Every result is credited by IsLeftOffense, which looks at the first result, rather than
		/// by each result's own PlayerIsOffence. A hit counts as landed for the opener. An offence
		/// that dealt no damage counts as blocked for the other side.
		/// </summary>
		public void MovesInTurn(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].GetDefenseDamage() > 0)
				{
					if (IsLeftOffense())
					{
						left.MovesLandedInTurn++;
					}
					else
					{
						right.MovesLandedInTurn++;
					}
				}

				if (Results[i].EndOffence() != null && Results[i].GetDefenseDamage() <= 0)
				{
					if (IsLeftOffense())
					{
						right.MovesBlockedInTurn++;
					}
					else
					{
						left.MovesBlockedInTurn++;
					}
				}
			}
		}

		public void MoveCount(FighterStamp left, FighterStamp right)
		{
			// Raw Ids are collected first so each distinct Id counts once per turn. Each Id is
			// then reduced with GetSkillId and looked up in the skill data, so two Ids that map to
			// the same skill each add one.
			var leftSkills = new List<string>();
			var rightSkills = new List<string>();
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].PlayerEndSkill != null && Results[i].PlayerEndSkill.Skill != null)
				{
					if (!leftSkills.Contains(Results[i].PlayerEndSkill.Skill.Id))
					{
						leftSkills.Add(Results[i].PlayerEndSkill.Skill.Id);
					}
				}

				if (Results[i].OpponentEndSkill != null && Results[i].OpponentEndSkill.Skill != null)
				{
					if (!rightSkills.Contains(Results[i].OpponentEndSkill.Skill.Id))
					{
						rightSkills.Add(Results[i].OpponentEndSkill.Skill.Id);
					}
				}
			}

			string id;
			for (int i = 0; i < leftSkills.Count; i++)
			{
				id = leftSkills[i].GetSkillId();
				var skill = Data.Instance.Skills.GetSkill(id);
				if (!left.MoveCount.ContainsKey(skill))
				{
					left.MoveCount.Add(skill, 0);
				}

				left.MoveCount[skill]++;
			}

			for (int i = 0; i < rightSkills.Count; i++)
			{
				id = rightSkills[i].GetSkillId();
				var skill = Data.Instance.Skills.GetSkill(id);
				if (!right.MoveCount.ContainsKey(skill))
				{
					right.MoveCount.Add(skill, 0);
				}

				right.MoveCount[skill]++;
			}
		}

		/// <summary>
		/// Starts at 1 and drops to 0 as soon as any result damages that side. A turn with no
		/// results therefore counts as no damage for both fighters.
		/// </summary>
		public void NoDamageRecieved(FighterStamp left, FighterStamp right)
		{
			int leftCount = 1;
			int rightCount = 1;
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].PlayerDamage > 0)
				{
					leftCount = 0;
				}

				if (Results[i].OpponentDamage > 0)
				{
					rightCount = 0;
				}
			}

			left.NoDamageRecieved += leftCount;
			right.NoDamageRecieved += rightCount;

			// Holds the largest value seen for the turn flag, which can only be 0 or 1.
			left.NoDamageRecievedHighest = Mathf.Max(left.NoDamageRecievedHighest, leftCount);
			right.NoDamageRecievedHighest = Mathf.Max(right.NoDamageRecievedHighest, rightCount);
		}

		/// <summary>
		/// Distinct player end skills, using List.Contains and therefore the skill's own equality.
		/// </summary>
		public int MovesUsed()
		{
			List<Skill> skills = new List<Skill>();
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].PlayerEndSkill != null)
				{
					var skill = Results[i].PlayerEndSkill.Skill;
					if (skill != null && !skills.Contains(skill))
					{
						skills.Add(skill);
					}
				}
			}

			return skills.Count;
		}

		/// <summary>
		/// Player damage from results where the opponent attacked, read as the defender's damage.
		/// </summary>
		public int DamageTaken()
		{
			int damage = 0;
			int defenceDamage;
			for (int i = 0; i < Results.Count; i++)
			{
				defenceDamage = Results[i].GetDefenseDamage();

				if (!Results[i].PlayerIsOffence)
				{
					damage += defenceDamage;
				}
			}

			return damage;
		}

		/// <summary>
		/// Damage the player inflicted, summed from the defence damage of results where the player
		/// attacked.
		/// </summary>
		public int DamageDealt()
		{
			int damage = 0;
			int defenceDamage;
			for (int i = 0; i < Results.Count; i++)
			{
				defenceDamage = Results[i].GetDefenseDamage();

				if (Results[i].PlayerIsOffence)
				{
					damage += defenceDamage;
				}
			}

			return damage;
		}

		/// <summary>
		/// Sums Reduction from every result with a defence skill, whichever side defended.
		/// </summary>
		public int DamageBlocked()
		{
			int damage = 0;
			for (int i = 0; i < Results.Count; i++)
			{
				var defenceSkill = Results[i].EndDefence();

				if (defenceSkill != null)
				{
					damage += Results[i].Reduction;
				}
			}

			return damage;
		}

		/// <summary>
		/// True as soon as one result's Reduction meets the requirement. The values are not summed,
		/// and an empty turn returns false.
		/// </summary>
		public bool GetBlockValue(int requirement)
		{
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].Reduction >= requirement)
				{
					return true;
				}
			}

			return false;
		}
	}
}
