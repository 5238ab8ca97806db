/*
 * Accumulates one fighter's match statistics: health, stamina, strikes, takedowns, counts per body
 * part and per cage position, and stats grouped by secondary effect. MatchStamp clears a stamp
 * with ResetAll or ResetInFight, rounds then add their turn data into it, and CalculatePercentages
 * turns the raw counts into whole-number percentages. Temp builds a randomly filled stamp with
 * health fixed at 30 and level 1.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class FighterStamp
	{
		/// <summary>
		/// Stat easier to deal with.
		/// </summary>
		public SecondaryInfo StatsBySecondaries;
		/// <summary>
		/// Counts keyed by enum value; ResetAll refills them through Utilities.FillWithEnum with 0.
		/// </summary>
		public Dictionary<BodyPart, int> Weaknesses;
		public Dictionary<Skill, int> MoveCount;
		public Dictionary<CagePosition, int> CagePositions;
		public Dictionary<BodyPart, int> Targets;
		
		/// <summary>
		/// Submissions
		/// </summary>
		public int SubmissionPerformed;
		public int SubmissionDefended;
		
		/// <summary>
		/// ko
		/// </summary>
		public int KoPerformed;
		public int KoDefended;
		
		public int BiggestHit;
		
		private const double BaseExp = 15.0d;
		
		public int MaxHealth { get; set; }
		public int HealthTotal { get; set; }
		public int OpponentHealth { get; set; }
		public int Level { get; set; }
		public int LowestStamina { get; set; }
		public int Stamina { get; set; }
		
		public int Won { get; set; }
		
		public int NoDamageRecieved { get; set; }
		public int NoDamageRecievedHighest { get; set; }
		
		public int StaminaUsed { get; set; }
		public int StaminaUsedHighest { get; set; }
		
		public int DamageDealtPercentage { get; set; }
		public int DamageTakenPercentage { get; set; }
		
		public int StrikesDealt { get; set; }
		public int StrikesLanded { get; set; }
		public int StrikePercentage { get; set; }
		
		public int StrikeDefenseAttempt { get; set; }
		public int StrikeDefenseSuccess { get; set; }
		
		public int TakedownsDealt { get; set; }
		public int TakedownsLanded { get; set; }
		public int TakedownPercentage { get; set; }
	
		public int MovesBlockedInTurn;
		public int MovesLandedInTurn;
		
		/// <summary>
		/// MaxHealth is zeroed before ResetAll, so a new stamp starts with HealthTotal 0 until
		/// MatchStamp.SetMaxHealth sets the maximum and resets again.
		/// </summary>
		public FighterStamp()
		{
			MaxHealth = 0;
			OpponentHealth = 0;
			Level = 0;
			Won = 0;
			
			ResetAll();
		}
		
		public static FighterStamp Temp()
		{
			FighterStamp temp = new FighterStamp();
			
			temp.MaxHealth = 30;
			temp.HealthTotal = 30;
			temp.OpponentHealth = 30;
			temp.Level = 1;
			
			temp.StrikesDealt = Utilities.GetRandom(1, 12);
			// The landed counts use the dealt counts as their upper bound before
			// CalculatePercentages derives the ratios.
			temp.StrikesLanded = Utilities.GetRandom(0, temp.StrikesDealt);
			
			temp.Stamina = Utilities.GetRandom(0, 10);
			
			temp.StaminaUsed = Utilities.GetRandom(0, 10);
			temp.StaminaUsedHighest = Utilities.GetRandom(0, 10);
			
			temp.TakedownsDealt = Utilities.GetRandom(1, 6);
			temp.TakedownsLanded = Utilities.GetRandom(0, temp.TakedownsDealt);
			
			temp.Won = Utilities.GetRandom(0, 2);
			
			temp.LowestStamina = Utilities.GetRandom(0, 10);
			
			temp.CagePositions = Utilities.FillWithEnum<CagePosition, int>(Utilities.GetRandom(0, 5));
			temp.Targets = Utilities.FillWithEnum<BodyPart, int>(Utilities.GetRandom(1, 3));
			temp.Weaknesses = Utilities.FillWithEnum<BodyPart, int>(Utilities.GetRandom(0, 3));
			
			temp.StatsBySecondaries = new SecondaryInfo();
			temp.StatsBySecondaries.Randomise();
			
			temp.NoDamageRecieved = Utilities.GetRandom(0, 10);
			temp.NoDamageRecievedHighest = Utilities.GetRandom(0, 10);
			
			temp.CalculatePercentages();
			
			// MoveCount is left empty, unlike the other keyed counts.
			temp.MoveCount = new Dictionary<Skill, int>();
			
			return temp;
		}
		
		/// <summary>
		/// Clears only the statistics tied to the given sparring objective, so those can be rebuilt
		/// from the rounds; the other stats stay as they are, and objectives with no case here,
		/// such as None, change nothing.
		/// </summary>
		public void ResetInFight(SparringObjectiveType type)
		{
			switch (type)
			{
				case SparringObjectiveType.HealthValue:
					HealthTotal = MaxHealth;
					break;
				case SparringObjectiveType.NoDamage:
					NoDamageRecieved = 0;
					NoDamageRecievedHighest = 0;
					break;
				case SparringObjectiveType.StaminaTotal:
					StaminaUsed = 0;
					StaminaUsedHighest = 0;
					break;
				case SparringObjectiveType.StaminaValue:
					// 10 is the starting ceiling that ChangeStamina lowers from.
					LowestStamina = 10;
					break;
				case SparringObjectiveType.MovesUsed:
					StatsBySecondaries.ClearStat(SecondaryInfoType.MovesUsed);
					break;
				case SparringObjectiveType.DamageDefended:
					StatsBySecondaries.ClearStat(SecondaryInfoType.DamageDefended);
					break;
				case SparringObjectiveType.DamageBlocked:
					StatsBySecondaries.ClearStat(SecondaryInfoType.DamageBlocked);
					break;
				case SparringObjectiveType.DamageDealt:
					StatsBySecondaries.ClearStat(SecondaryInfoType.DamageDealt);
					break;
				case SparringObjectiveType.OffenceHit:
					StatsBySecondaries.ClearStat(SecondaryInfoType.OffenceHit);
					break;
				case SparringObjectiveType.SecondaryValue:
					StatsBySecondaries.ClearStat(SecondaryInfoType.SecondaryValue);
					break;
				case SparringObjectiveType.SecondaryTriggered:
					StatsBySecondaries.ClearStat(SecondaryInfoType.SecondaryTriggered);
					break;
			}
		}
		
		public void ResetAll()
		{
			StatsBySecondaries = new SecondaryInfo();
			
			HealthTotal = MaxHealth;
			NoDamageRecieved = 0;
			NoDamageRecievedHighest = 0;
			
			StaminaUsed = 0;
			StaminaUsedHighest = 0;
			LowestStamina = 10;
			Stamina = 0;
			
			DamageDealtPercentage = 0;
			DamageTakenPercentage = 0;
			
			StrikesDealt = 0;
			StrikesLanded = 0;
			StrikeDefenseAttempt = 0;
			StrikeDefenseSuccess = 0;
			StrikePercentage = 0;
			
			TakedownsDealt = 0;
			TakedownsLanded = 0;
			TakedownPercentage = 0;
			
			Weaknesses = Utilities.FillWithEnum<BodyPart, int>(0);
			MoveCount = new Dictionary<Skill, int>();
			CagePositions = Utilities.FillWithEnum<CagePosition, int>(0);
			Targets = Utilities.FillWithEnum<BodyPart, int>(0);
			
			SubmissionPerformed = 0;
			SubmissionDefended = 0;
			
			KoPerformed = 0;
			KoDefended = 0;
			
			BiggestHit = 0;
			
			MovesBlockedInTurn = 0;
			MovesLandedInTurn = 0;
		}
		
		/// <summary>
		/// Keeps the lowest stamina seen: starting from 10, a call with 6 sets 6 and a later call
		/// with 8 leaves 6; Stamina itself is not touched.
		/// </summary>
		public void ChangeStamina(int amount)
		{
			if (amount <= LowestStamina)
			{
				LowestStamina = amount;
			}
		}
		
		public void ChangeCurrentStamina(int amount)
		{
			Stamina = amount;
		}
		
		/// <summary>
		/// Strike and takedown percentages are truncated integer ratios, so 3 landed out of 4 dealt
		/// gives 75; each keeps its previous value when nothing was dealt.
		/// </summary>
		public void CalculatePercentages()
		{
			if (StrikesDealt > 0)
			{
				StrikePercentage = (int)((float)StrikesLanded / StrikesDealt * 100.0f);
			}
			
			if (TakedownsDealt > 0)
			{
				TakedownPercentage = (int)((float)TakedownsLanded / TakedownsDealt * 100.0f);
			}
			
			// Damage dealt is measured against OpponentHealth and damage taken against MaxHealth,
			// and both are clamped to 0–100, so 12 damage against an OpponentHealth of 30 gives
			// 40.
			DamageDealtPercentage = (int)UnityEngine.Mathf.Clamp(StatsBySecondaries.GetStat(SecondaryInfoType.DamageDealt, Mmaf.SecondaryType.None) / (float)OpponentHealth * 100.0f, 0.0f, 100.0f);
			DamageTakenPercentage = (int)UnityEngine.Mathf.Clamp(StatsBySecondaries.GetStat(SecondaryInfoType.Takens, Mmaf.SecondaryType.None) / (float)MaxHealth * 100.0f, 0.0f, 100.0f);
		}
	}
}
