/*
 * Tracks one fighter's health, stamina, active effects and card deck during a fight. The
 * constructor fills health to full and leaves stamina at zero, but the deck stays null until one
 * of the Initialise overloads builds it. ShuffleDeck needs that deck to exist. Damage and stamina
 * changes clamp into fixed ranges rather than throwing on overflowing or negative input.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class Fighter
	{
		private const int BaseMaxHealth = 100;
		public const int BaseHealth = 20;
		public const int BaseStamina = 10;

		public Fighter(FighterProfile profile)
		{
			this.Profile = profile;
			this.Stamina = 0;
			// SetHealth sets MaxHealth and Health to the same value, so a fighter with ExtraHealth
			// 5 starts at 25 of 25.
			this.SetHealth(BaseHealth + this.Profile.State.ExtraHealth);
			this.SetMaxStamina(BaseStamina + this.Profile.State.ExtraStamina);
			this.ActiveEffects = new ResultEffects();
		}

		public FighterProfile Profile
		{
			get;
			private set;
		}

		public ResultEffects ActiveEffects
		{
			get;
			set;
		}

		public Deck Deck
		{
			get;
			private set;
		}

		public int MaxStamina
		{
			get;
			private set;
		}

		public int MaxHealth
		{
			get;
			private set;
		}

		public int Stamina
		{
			get;
			set;
		}

		public int Health
		{
			get;
			set;
		}

		/// <summary>
		/// Builds the deck in the order given, with no shuffle.
		/// </summary>
		public void InitialiseFixed(List<Skill> skills)
		{
			this.Deck = new Deck(skills);
		}

		public void Initialise(List<Skill> skills)
		{
			this.Deck = new Deck(skills);
			this.Deck.Shuffle();
		}

		public void Initialise(DeckState state)
		{
			this.Deck = new Deck(state);
			this.Deck.Shuffle();
		}

		/// <summary>
		/// Uses the profile's active deck state and shuffles it.
		/// </summary>
		public void Initialise()
		{
			this.Initialise(this.Profile.Decks.Active);
		}

		public void ShuffleDeck()
		{
			this.Deck.Shuffle();
		}

		public void SetHealth(int health)
		{
			this.MaxHealth = health;
			this.Health = this.MaxHealth;
		}

		public void SetMaxStamina(int stam)
		{
			this.MaxStamina = stam;
		}

		public float GetHealthMissing()
		{
			// Percentage of MaxHealth lost, e.g. Health 15 of MaxHealth 20 gives 100 - 75 = 25.
			return 100f - (float)this.Health / (float)this.MaxHealth * 100f;
		}

		public void DealDamage(int damage)
		{
			// The upper bound is BaseMaxHealth (100), not MaxHealth.
			this.Health = Mathf.Clamp(this.Health - damage, 0, BaseMaxHealth);
		}

		public void BurnStamina(CombatSkill skill)
		{
			// A null skill costs nothing.
			if (skill != null)
			{
				this.Stamina = Mathf.Clamp(this.Stamina - skill.Skill.Stamina, 0, this.MaxStamina);
			}
		}

		public void SetStamina(int amount)
		{
			this.Stamina = amount;
		}

		public void RegainStamina(int amount)
		{
			// The lower bound is 1, so regaining 0 from 0 stamina still leaves 1.
			this.Stamina = Mathf.Clamp(this.Stamina + amount, 1, this.MaxStamina);
		}

		public int GetStaminaGain()
		{
			return 4;
		}

		public int GetStaminaBonus()
		{
			// Stamina effect minus Overload, e.g. Overload 2 and Stamina 1 give -1.
			return -this.ActiveEffects.Overload + this.ActiveEffects.Stamina;
		}
	}
}
