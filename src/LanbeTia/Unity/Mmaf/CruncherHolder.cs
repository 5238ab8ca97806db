/*
 * Holds the player's and opponent's ordered skill queues for one exchange, and PlayerIsOffence
 * picks which queue acts as offence and which as defence. Every lookup and removal helper goes
 * through GetOffence or GetDefence, so flipping PlayerIsOffence swaps the view of all of them at
 * once. FindDefence pairs an offence skill with a defence that shares one of its targets.
 * PreCombatEffects applies the secondary effects of skills whose Order matches, and uses
 * FindDefence to decide whether a clean hit lands. Damage and stamina changes are written into the
 * ResultEffects objects passed in.
 */
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class CruncherHolder
	{
		public bool PlayerIsOffence{ get; set; }
		public ResultEffects PlayerEffects { get; set; }
		public ResultEffects OpponentEffects { get; set; }
		public List<SortedSkill> PlayerOrdered { get; set; }
		public List<SortedSkill> OpponentOrdered { get; set; }
		
		public CruncherHolder()
		{
			PlayerOrdered = new List<SortedSkill>();
			OpponentOrdered	= new List<SortedSkill>();
		}
		
		/// <summary>
		/// Adds the full value once to each body part the skill targets, so a skill aimed at head
		/// and torso with value 4 adds 4 to both; the leftover returned by
		/// ResultEffects.AddTargetDamage is not used.
		/// </summary>
		public void AddTargetDamage(Skill skill, int value, ResultEffects effects)
		{
			if (skill.HasTarget(BodyPart.Head))
			{
				effects.AddTargetDamage(value, BodyPart.Head);
			}
			if (skill.HasTarget(BodyPart.Torso))
			{
				effects.AddTargetDamage(value, BodyPart.Torso);
			}
			if (skill.HasTarget(BodyPart.Leg))
			{
				effects.AddTargetDamage(value, BodyPart.Leg);
			}
		}
		
		public void RemoveOffence(SortedSkill skill)
		{
			List<SortedSkill> offence = GetOffence();
			// Entries match by skill Id rather than by reference, and only the first entry with
			// that Id is removed; with no match the list is unchanged.
			SortedSkill temp = offence.Find(o => o.Item.Skill.Id == skill.Item.Skill.Id);
			if (temp != null)
			{
				offence.Remove(temp);
			}
		}
		
		public void RemoveDefence(SortedSkill skill)
		{
			List<SortedSkill> defence = GetDefence();
			SortedSkill temp = defence.Find(o => o.Item.Skill.Id == skill.Item.Skill.Id);
			if (temp != null)
			{
				defence.Remove(temp);
			}
		}
		
		public List<SortedSkill> GetOffence()
		{
			if (PlayerIsOffence == true)
			{
				return PlayerOrdered;
			}
			else
			{
				return OpponentOrdered;
			}
		}
		
		public List<SortedSkill> GetDefence()
		{
			if (PlayerIsOffence == true)
			{
				return OpponentOrdered;
			}
			else
			{
				return PlayerOrdered;
			}
		}
		
		public SortedSkill GetFirstOffense()
		{
			List<SortedSkill> offence = GetOffence();
			if (offence.Count > 0)
			{
				return offence[0];
			}
			return null;
		}
		
		public SortedSkill GetFirstDefense()
		{
			List<SortedSkill> defence = GetDefence();
			if (defence.Count > 0)
			{
				return defence[0];
			}
			return null;
		}
		
		/// <summary>
		/// A defence entry joins the candidates once for every offence target it covers, so one
		/// that covers two targets appears twice. The first multi-target candidate wins, otherwise
		/// the first candidate; null means no defence shares a target.
		/// </summary>
		public SortedSkill FindDefence(SortedSkill offense)
		{
			List<SortedSkill> defenseList = GetDefence();
			List<SortedSkill> tempList = new List<SortedSkill>();
			
			for (int index = 0; index < defenseList.Count; index++)
			{
				for (int i = 0; i < offense.Item.Skill.Move.Targets.Count; ++i)
				{
					if (defenseList[index].Item.Skill.HasTarget(offense.Item.Skill.Move.Targets[i]))
					{
						tempList.Add(defenseList[index]);
					}
				}
			}
			
			if (tempList.Count > 0)
			{
				SortedSkill multiTarget = tempList.Find(r => r.Item.Skill.Move.Targets.Count > 1);
				if (multiTarget != null)
				{
					return multiTarget;
				}
				return tempList[0];
			}
			return null;
		}
		
		public bool HasPreCombatTriggered()
		{
			List<SortedSkill> list = OpponentOrdered.Clone();
			list.AddRange(PlayerOrdered.Clone());
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Item.Skill.HasActiveSecondary(SecondaryType.Critical) ||
					list[i].Item.Skill.HasActiveSecondary(SecondaryType.Feint) ||
					list[i].Item.Skill.HasActiveSecondary(SecondaryType.CleanHit) ||
					list[i].Item.Skill.HasActiveSecondary(SecondaryType.Overload) ||
					list[i].Item.Skill.HasActiveSecondary(SecondaryType.Reinforce))
				{
					return true;
				}
			}
			return false;
		}
		
		public List<SortedSkill> PreCombatEffects(List<SortedSkill> list, int order, ResultEffects user)
		{
			for (int i = 0; i < list.Count; i++)
			{
				// Only entries in the given order step whose secondary is not yet used are
				// processed; the list passed in is changed in place and then returned.
				if (list[i].Order == order && !list[i].Item.Skill.SecondaryUsed)
				{
					SecondaryEffect effect = list[i].Item.Skill.Secondary;
					
					switch (effect.Attribute)
					{
						case SecondaryType.DefenseTransition:
							break;
						case SecondaryType.Sweep:
							break;
						case SecondaryType.Critical:
							SecondaryEffectExecutor.Critical(list[i]);
							break;
						case SecondaryType.Combo:
							list.InsertRange(i, SecondaryEffectExecutor.Combo(list[i]));
							break;
						case SecondaryType.Transition:
							SecondaryEffectExecutor.Transition(list, list[i]);
							break;
						case SecondaryType.Feint:
							SecondaryEffectExecutor.Feint(list[i]);
							break;
						case SecondaryType.Harden:
							SecondaryEffectExecutor.Harden(list[i]);
							break;
						case SecondaryType.CleanHit:
							// The clean hit applies only when no entry in the current defence
							// queue shares a target with this skill.
							if (FindDefence(list[i]) == null)
							{
								SecondaryEffectExecutor.CleanHit(list[i]);
							}
							break;
						case SecondaryType.Overload:
							SecondaryEffectExecutor.Overload(list[i].Item.Skill, user);
							break;
						case SecondaryType.Reinforce:
							SecondaryEffectExecutor.Reinforce(list[i].Item.Skill, list);
							break;
					}
				}
			}
			
			return list;
		}
	}
}
