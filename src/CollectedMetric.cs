/*
 * Tallies one play session's activity for metrics. The constructor stamps the start time and
 * zeroes the tallies, each event method bumps a counter or appends an id, and GetDict snapshots
 * the totals. The Cost overloads forward to the type-and-amount versions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Collects metric data for the current session.
/// </summary>
public class CollectedMetric 
{
	DateTime m_StartTime;
	List<string> m_EquipmentBought;
	List<string> m_TournamentsEntered;
	int m_TrainingStarted;
	int m_TrainingCompleted;
	int m_SoftSpent;
	int m_HardSpent;
	int m_EnergySpent;
	int m_RealSpent;
	int m_SoftEarned;
	int m_HardEarned;
	int m_EnergyEarned;
	int m_Wins;
	int m_Losses;

	public CollectedMetric()
	{
		m_StartTime = DateTime.Now;
		m_EquipmentBought = new List<string>();
		m_TournamentsEntered = new List<string>();
		m_TrainingStarted = 0;
		m_TrainingCompleted = 0;
		m_SoftSpent = 0;
		m_HardSpent = 0;
		m_EnergySpent = 0;
		m_RealSpent = 0;
		m_SoftEarned = 0;
		m_HardEarned = 0;
		m_EnergyEarned = 0;
		m_Wins = 0;
		m_Losses = 0;
	}

	public void EquipmentBought(EquippableVariant item)
	{
		// Ids are appended per call, so buying the same item twice records it twice.
		m_EquipmentBought.Add(item.Id);
	}
		
	public void TournamentJoined(Tournament tournament)
	{
		m_TournamentsEntered.Add(tournament.Id);
	}

	public void TrainingStarted(TrainingSession session)
	{
		m_TrainingStarted++;
	}

	public void TrainingCompleted()
	{
		m_TrainingCompleted++;
	}

	public void SpentCurrency(CurrencyType type, int amount)
	{
		// Types outside these four branches are ignored, and a negative amount lowers the total.
		if(type == CurrencyType.Soft)
		{
			m_SoftSpent += amount;
		}
		else if(type == CurrencyType.Hard)
		{
			m_HardSpent += amount;
		}
		else if(type == CurrencyType.Energy)
		{
			m_EnergySpent += amount;
		}
		else if(type == CurrencyType.Real)
		{
			m_RealSpent += amount;
		}
	}

	public void SpentCurrency(Cost cost)
	{
		SpentCurrency(cost.Type, cost.Price);
	}

	public void EarnedCurrency(CurrencyType type, int amount)
	{
		// Real has no branch here, so Real earnings leave every counter unchanged.
		if(type == CurrencyType.Soft)
		{
			m_SoftEarned += amount;
		}
		else if(type == CurrencyType.Hard)
		{
			m_HardEarned += amount;
		}
		else if(type == CurrencyType.Energy)
		{
			m_EnergyEarned += amount;
		}
	}

	public void EarnedCurrency(Cost cost)
	{
		EarnedCurrency(cost.Type, cost.Price);
	}

	public void FightEnd(Match match)
	{
		// Any result whose winner is not the player counts as a loss.
		if(match.Result.Winner == match.Player)
		{
			m_Wins++;
		}
		else
		{
			m_Losses++;
		}
	}

	public Dictionary<string,object> GetDict()
	{
		var dict = new Dictionary<string,object>();

		// Measured at call time, so later calls report longer sessions; five and a half minutes
		// prints as 00:05:30.
		var timespan = DateTime.Now - m_StartTime;
		dict.Add("sessionLength", timespan.ToString());
		// The lists go in by reference, so later purchases also show in an already returned
		// dictionary.
		dict.Add("equipmentBought", m_EquipmentBought);
		dict.Add("tournamentsEntered", m_TournamentsEntered);
		dict.Add("trainingStarted", m_TrainingStarted);
		dict.Add("softSpent", m_SoftSpent);
		dict.Add("softEarned", m_SoftEarned);
		dict.Add("hardSpent", m_HardSpent);
		dict.Add("hardEarned", m_HardEarned);
		dict.Add("realSpent", m_RealSpent);

		// Without the game state, user or fighter, the wallet and energy keys are absent rather
		// than zero.
		if (GameState.IsAlive && GameState.User != null && GameState.Fighter != null)
		{
			dict.Add("hardWalletSize", GameState.User.Hard.Current);
			dict.Add("softWalletSize", GameState.User.Soft.Current);
			dict.Add("energyLeft", GameState.Fighter.Energy.Current);
		}

		dict.Add("wins", m_Wins);
		dict.Add("losses", m_Losses);

		return dict;
	}
}
