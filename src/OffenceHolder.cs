/*
 * Tracks one attacking card and the ordered targets it hits during an exchange, with one
 * CruncherResult per target. The caller moves CurrentIndex with SetIndex, then calls
 * UpdateCardValues to redraw the attacker and the current target, or to damage a fighter's status
 * panel. CleanCards then makes cards vanish once their value has run out. MoveWinnerInfo
 * separately records which side attacked, the winning skill and whether the left side won.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MoveWinnerInfo
{
    // Properties
    public bool LeftOffense { get; private set; }
    public Skill Winner { get; private set; }
    public bool LeftWon { get; private set; }

    public MoveWinnerInfo(bool offense, Skill winner, bool won)
    {
        LeftOffense = offense;
        Winner = winner;
        LeftWon = won;
    }

}

public class OffenceHolder
{
    // Properties
    public GameObject Offense { get; private set; }
    public List<GameObject> Targets { get; private set; }
    /// <summary>
    /// Targets and Results are parallel lists that AddTarget keeps the same length, so
    /// CurrentTarget and CurrentResult pair up by index; CurrentIndex must stay below their count.
    /// </summary>
    public List<CruncherResult> Results { get; private set; }
    public int CurrentIndex { get; private set; }

    // Utilities
	public CruncherResult CurrentResult { get { return this.Results[this.CurrentIndex]; } }
    public GameObject CurrentTarget { get { return this.Targets[this.CurrentIndex]; } }
    public bool Impact { get; set; }
    public bool Finished { get; set; }

    // Constructor
	public OffenceHolder(GameObject offense)
	{
		this.Offense = offense;
		this.Targets = new List<GameObject>();
		this.Results = new List<CruncherResult>();
		this.CurrentIndex = 0;
		this.Impact = false;
		this.Finished = false;
	}

	public void AddTarget(GameObject target, CruncherResult result)
	{
		this.Targets.Add(target);
		this.Results.Add(result);
	}

	public void UpdateCardValues(CombatFighterManager characters)
	{
        // Update the Offense
        CombatSkillItem offense = this.Offense.GetComponent<CombatSkillItem>();
        // If Offense has no CombatSkillItem, the attacker redraw is skipped.
        if(offense != null)
        {
            Skill newMove = this.CurrentResult.Offense();
			SecondaryEffect effect = this.CurrentResult.Offense().Secondary;
			// A move with no secondary is redrawn on every hit. For a combo over three targets,
			// indices 0 and 1 skip the redraw, and index 2 redraws because 2 + 1 >= 3.
			if(effect.Attribute != SecondaryType.None)
			{
				// A combo card is only redrawn once CurrentIndex reaches the last target, so a
				// combo keeps its face until its last hit; every other perk redraws at once.
				if((effect.Attribute != SecondaryType.Combo) || ((effect.Attribute == SecondaryType.Combo) && (this.CurrentIndex + 1 >= this.Targets.Count)))
				{
					offense.Initialise(newMove, null);
					// The short perk effect plays only for an active secondary other than Critical
					// or Combo, on both the attacker and the defender.
					if((newMove.HasActiveSecondary()) && (newMove.Secondary.Attribute != SecondaryType.Critical) && (newMove.Secondary.Attribute != SecondaryType.Combo))
					{
						offense.PlayFx(CardFx.PerkEffectShort);
					}
				}
			}
			else
			{
				offense.Initialise(newMove, null);
			}
        }

		// Then update the defense
		CombatSkillItem defense = this.CurrentTarget.GetComponent<CombatSkillItem>();
        if (defense != null)
        {
			Skill newMove = this.CurrentResult.Defense();
			// A null defense result leaves the target card unchanged.
			if(newMove != null)
			{
				defense.Initialise(newMove, null);
				if((newMove.HasActiveSecondary()) && (newMove.Secondary.Attribute != SecondaryType.Critical) && (newMove.Secondary.Attribute != SecondaryType.Combo))
				{
					defense.PlayFx(CardFx.PerkEffectShort);
				}
			}
        }
        else
        {
            // A target with no CombatSkillItem is taken to be a fighter's CombatStatusPanel and
            // takes the result's defense damage directly.
            CombatStatusPanel targetProfile = this.CurrentTarget.GetComponent<CombatStatusPanel>();
			int defenseDamage = this.CurrentResult.GetDefenseDamage();
			this.DamageAndShakeAvatar(targetProfile, defenseDamage);
        }
	}

	public void CleanCards()
	{
		CombatSkillItem offense = this.Offense.GetComponent<CombatSkillItem>();
		if(offense != null)
		{
			// The attacker vanishes only on its last target, so a card at zero stays while it
			// still has hits left; for example, with two targets it vanishes at index 1, not at 0.
			// A defending card vanishes as soon as its value is zero or less.
			if((offense.Skill.Value <= 0) && (this.CurrentIndex + 1 >= this.Targets.Count))
			{
				offense.Vanish(false);
			}
		}

		CombatSkillItem defense = this.CurrentTarget.GetComponent<CombatSkillItem>();
		if(defense != null)
		{
			if(defense.Skill.Value <= 0)
			{
				defense.Vanish(false);
			}
		}
	}

	/// <summary>
	/// Damage of 5 or more shakes the main camera with 20 as the first argument, and lower damage
	/// with 10; for example, 5 gives 20 and 4 gives 10.
	/// </summary>
	private void DamageAndShakeAvatar(CombatStatusPanel panel, int damage)
	{
		// Do damage
		panel.DealDamage(damage);

		// Shake camera bashing heavy
		if (damage >= 5)
			MonoSingleton<CameraMan>.Instance.MainCam.gameObject.Shake(20f, 0.5f, 4f);
		else
			MonoSingleton<CameraMan>.Instance.MainCam.gameObject.Shake(10f, 0.5f, 4f);
	}

    public void SetIndex(int index)
    {
        this.CurrentIndex = index;
    }
}
