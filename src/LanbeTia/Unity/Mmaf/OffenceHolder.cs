/*
 * Pairs one attacking card with a list of targets and a parallel list of cruncher results,
 * stepping through them by CurrentIndex. For the current pair, UpdateCardValues refreshes the
 * attacking card and the defending card, or deals damage to a status panel when the target has no
 * card, and CleanCards removes cards whose value has reached zero.
 */
using System.Collections.Generic;
using UnityEngine;


namespace LanbeTia.Unity.Mmaf
{
	public class OffenceHolder
	{
		public OffenceHolder(GameObject offense)
		{
			Offense = offense;
			Targets = new List<GameObject>();
			Results = new List<CruncherResult>();
			
			CurrentIndex = 0;
			Impact = false;
			Finished = false;
		}

		public GameObject Offense { get; private set; }
		
		public List<GameObject> Targets { get; private set; }
		public List<CruncherResult> Results { get; private set; }
		public int CurrentIndex { get; private set; }
		
		/// <summary>
		/// Both lists are indexed directly, so CurrentIndex must stay below Targets.Count;
		/// AddTarget keeps the two lists the same length.
		/// </summary>
		public CruncherResult CurrentResult { get { return Results[CurrentIndex]; } }
		public GameObject CurrentTarget { get { return Targets[CurrentIndex]; } }
		
		public bool Impact { get; set; }
		public bool Finished { get; set; }
		
		public void AddTarget(GameObject target, CruncherResult result)
		{
			Targets.Add(target);
			Results.Add(result);
		}
		
		public void UpdateCardValues(CombatFighterManager characters)
		{
			// Offence
			var offenseItem = Offense.GetComponent<CombatSkillItem>();
			if(offenseItem != null)
			{
				var offenseSkill = CurrentResult.StartOffence();
				var secondary = CurrentResult.StartOffence().Secondary;
				
				if(secondary.Attribute != SecondaryType.None)
				{
					// Combo offences reinitialise only when CurrentIndex is at the last
					// target.
					if(secondary.Attribute != SecondaryType.Combo || CurrentIndex + 1 >= Targets.Count)
					{
						offenseItem.Initialise(offenseSkill);
						// The short perk effect plays only for an active secondary other than
						// Critical or Combo.
						if(offenseSkill.HasActiveSecondary() && offenseSkill.Secondary.Attribute != SecondaryType.Critical && offenseSkill.Secondary.Attribute != SecondaryType.Combo)
						{
							offenseItem.PlayFx(CombatCardFx.PerkShort);
						}
					}
				}
				else
				{
					offenseItem.Initialise(offenseSkill);
				}
			}
			
			// Defence
			var defenceItem = CurrentTarget.GetComponent<CombatSkillItem>();
			if(defenceItem != null)
			{
				var defenceSkill = CurrentResult.StartDefence();
				if(defenceSkill != null)
				{
					defenceItem.Initialise(defenceSkill);
					if(defenceSkill.HasActiveSecondary() && defenceSkill.Secondary.Attribute != SecondaryType.Critical && defenceSkill.Secondary.Attribute != SecondaryType.Combo)
					{
						defenceItem.PlayFx(CombatCardFx.PerkShort);
					}
				}
			}
			else
			{
				// A target without a CombatSkillItem is expected to carry a CombatStatusPanel,
				// which takes the result's defence damage.
				var panel = CurrentTarget.GetComponent<CombatStatusPanel>();
				var damage = CurrentResult.GetDefenseDamage();
				
				DamageAndShakeAvatar(panel, damage);
			}
		}
		
		public void CleanCards()
		{
			var offenseItem = Offense.GetComponent<CombatSkillItem>();
			if(offenseItem != null && offenseItem.Skill.Value <= 0)
			{
				// The attacking card stays on screen until the last target, even at zero value.
				if(CurrentIndex + 1 >= Targets.Count)
					offenseItem.Vanish(false);
			}
			
			var defenceItem = CurrentTarget.GetComponent<CombatSkillItem>();
			if(defenceItem != null && defenceItem.Skill.Value <= 0)
			{
				defenceItem.Vanish(false);
			}
		}
		
		private void DamageAndShakeAvatar(CombatStatusPanel panel, int damage)
		{
			panel.DealDamage(damage);
			// Damage of 5 or more shakes the main camera with a first Shake argument of 20,
			// anything less with 10.
			if(damage >= 5)
			{
				MonoSingleton<CameraMan>.Instance.MainCam.gameObject.Shake(20f, 0.5f, 4f);
			}
			else
			{
				MonoSingleton<CameraMan>.Instance.MainCam.gameObject.Shake(10f, 0.5f, 4f);
			}
		}
		
		public void SetIndex(int index)
		{
			CurrentIndex = index;
		}
	}
}
