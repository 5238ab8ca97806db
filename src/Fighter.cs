/*
 * Tracks one combatant's health, stamina and deck during a fight. The constructor takes maximum
 * health and maximum stamina from fixed bases plus the profile's state values, and current stamina
 * starts at zero. Deck stays null until one of the Initialise overloads runs. Most stamina changes
 * clamp to the range from 0 to MaxStamina.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fighter 
{
	private const int BaseMaxHealth = 100;
	private const int BaseHealth = 20;
	private const int BaseStamina = 10;

	public Fighter(FighterProfile profile)
	{
		Profile = profile;
		Stamina = 0;
		// SetHealth fills both MaxHealth and Health, so a state health of 30 gives 50 for each.
		SetHealth(BaseHealth + profile.State.Health);
		// A state stamina of 5 gives a MaxStamina of 15, while current stamina stays 0.
		SetMaxStamina(BaseStamina + Profile.State.Stamina);
		ActiveEffects = new ResultEffects();
	}

	public FighterProfile Profile { get; private set; }
    
	public ResultEffects ActiveEffects { get; set; }

	public Deck Deck { get; private set; }
	public int MaxStamina { get; private set; }
	public int MaxHealth { get; private set; }
	
	public int Stamina { get; set; }
	public int Health { get; set; }
    
	public void Initialise(List<Skill> skills, bool shuffle = true)
	{
		Deck = new Deck();
		Deck.CreateDeck(skills);

		ShuffleDeck(shuffle);
	}

	public void Initialise(DeckState state, bool shuffle = true)
	{
		Deck = new Deck();
		Deck.CreateDeck(state);

		ShuffleDeck(shuffle);
	}

	public void Initialise(bool shuffle = true)
	{
		Initialise(Profile.Decks.Active, shuffle);
	}

	public void ShuffleDeck(bool shuffle)
	{
		if (shuffle)
		{
			Deck.Shuffle();
		}
	}

	public void SetHealth(int health)
	{
		MaxHealth = health;
		Health = MaxHealth;
	}

	public void SetMaxStamina(int stam)
	{
		MaxStamina = stam;
	}

	public void DealDamage(int damage)
	{
		// For example, Health 20 with damage 25 gives 0, and negative damage can raise Health up
		// to 100 at most.
		Health = Mathf.Clamp(Health - damage, 0, BaseMaxHealth);
	}

	public void BurnStamina(CombatSkill skill)
	{
		if (skill != null)
		{
			// A null skill leaves stamina unchanged. Stamina 3 with a skill cost of 5 gives 0.
			Stamina = Mathf.Clamp(Stamina - skill.Skill.Stamina, 0, MaxStamina);
		}
	}

	public void SetStamina(int amount)
	{
		// Unlike RegainStamina, the value is stored without clamping.
		Stamina = amount;
	}

	public void RegainStamina(int amount)
	{
		Stamina = Mathf.Clamp(Stamina + amount, 0, MaxStamina);
	}
    
	public int GetStaminaGain()
	{
		return 4;
	}

	public int GetStaminaBonus()
	{
		// Overload 2 and Stamina 1 give a bonus of -1.
		return -ActiveEffects.Overload + ActiveEffects.Stamina;
	}
}
