/*
 * Records a whole match as rounds of turns and derives both fighters' statistics from them on
 * demand. AddNewRound starts a round that becomes CurrentRound, and turn data reaches it through
 * RoundStamp. The Calculate methods clear the two FighterStamps and then replay every round into
 * them, so results are rebuilt from the rounds on each call. The sparring objective read at
 * construction decides which statistics CalculateInFightResults clears and rebuilds.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class MatchStamp
	{
		public List<RoundStamp> Rounds { get; private set; }
		public RoundStamp CurrentRound { get; private set; }
		
		public FighterStamp OpponentStamp { get; private set; }
		public FighterStamp PlayerStamp { get; private set; }
		
		public GameLocation Location { get; private set; }
		
		private SparringObjectiveType m_ObjectiveType;
		
		public MatchStamp()
		{
			Rounds = new List<RoundStamp>();
			OpponentStamp = new FighterStamp();
			PlayerStamp = new FighterStamp();
			
			SetObjectiveType();
		}
		
		/// <summary>
		/// The object initializer replaces the stamps the constructor created, but the constructor
		/// still reads the objective type from TrainingInfo and CombatInfo.
		/// </summary>
		public static MatchStamp Temp()
		{
			return new MatchStamp()
			{
				OpponentStamp = FighterStamp.Temp(),
				PlayerStamp = FighterStamp.Temp(),
			};
		}
		
		public TurnStamp GetLastTurn()
		{
			// Throws if no round has been added yet, and returns null if the current round has no
			// turn.
			return CurrentRound.CurrentTurn;
		}
		
		public void SetMaxHealth(int player, int opponent)
		{
			// Each stamp's OpponentHealth holds the other fighter's maximum, which
			// CalculatePercentages divides by. MaxHealth is set before ClearAllResults so that the
			// reset starts HealthTotal at the new maximum.
			OpponentStamp.OpponentHealth = player;
			PlayerStamp.OpponentHealth = opponent;
			
			OpponentStamp.MaxHealth = opponent;
			PlayerStamp.MaxHealth = player;
			
			ClearAllResults();
		}
		
		public void SetLevel(int player, int opponent)
		{
			PlayerStamp.Level = player;
			OpponentStamp.Level = opponent;
		}
		
		public void SetLocation(GameLocation location)
		{
			this.Location = location;
		}
		
		public void SetLowestStamina(int player, int opponent)
		{
			OpponentStamp.ChangeStamina(opponent);
			PlayerStamp.ChangeStamina(player);
		}
		
		public void SetStamina(int player, int opponent)
		{
			PlayerStamp.ChangeCurrentStamina(player);
			OpponentStamp.ChangeCurrentStamina(opponent);
		}
		
		public void SetWinner(bool playerWon)
		{
			if (playerWon)
			{
				PlayerStamp.Won++;
			}
			else
			{
				OpponentStamp.Won++;
			}
		}
		
		public void AddNewRound()
		{
			CurrentRound = new RoundStamp();
			Rounds.Add(CurrentRound);
		}
		
		public void SetObjectiveType()
		{
			m_ObjectiveType = SparringObjectiveType.None;
			// A fight node's objective overrides a sparring session's because it is checked last;
			// with neither present the objective stays None, and the in-fight calculations then do
			// nothing.
			SparringSession session = TrainingInfo.Instance.GetSessionAs<SparringSession>();
			FightNode node = CombatInfo.Instance.CurrentNode;
			
			if (session != null)
			{
				m_ObjectiveType = session.GetObjectiveType();
			}
			
			if (node != null)
			{
				m_ObjectiveType = node.GetObjectiveType();
			}
		}
		
		public void ClearInFightResults()
		{
			PlayerStamp.ResetInFight(m_ObjectiveType);
			OpponentStamp.ResetInFight(m_ObjectiveType);
		}
		
		public void ClearAllResults()
		{
			PlayerStamp.ResetAll();
			OpponentStamp.ResetAll();
		}
		
		public void CalculateInFightResults()
		{
			ClearInFightResults();
			for (int i = 0; i < Rounds.Count; ++i)
			{
				
				// StaminaValue has no case here; LowestStamina is lowered only through
				// SetLowestStamina.
				switch (m_ObjectiveType)
				{
					case SparringObjectiveType.HealthValue:
						Rounds[i].HealthTotal(PlayerStamp, OpponentStamp);
						break;
					case SparringObjectiveType.NoDamage:
						Rounds[i].NoDamageRecieved(PlayerStamp, OpponentStamp);
						break;
					case SparringObjectiveType.StaminaTotal:
						Rounds[i].StaminaUsed(PlayerStamp, OpponentStamp);
						break;
					case SparringObjectiveType.MovesUsed:
					case SparringObjectiveType.DamageDefended:
					case SparringObjectiveType.DamageBlocked:
					case SparringObjectiveType.DamageDealt:
					case SparringObjectiveType.OffenceHit:
					case SparringObjectiveType.SecondaryValue:
					case SparringObjectiveType.SecondaryTriggered:
						Rounds[i].StatsBySecondaries(PlayerStamp, OpponentStamp, m_ObjectiveType);
						break;
				}
			}
		}
		
		public void CalculateAllResults()
		{
			ClearAllResults();
			for (int i = 0; i < Rounds.Count; ++i)
			{
				Rounds[i].HealthTotal(PlayerStamp, OpponentStamp);
				Rounds[i].NoDamageRecieved(PlayerStamp, OpponentStamp);
				Rounds[i].StaminaUsed(PlayerStamp, OpponentStamp);
				Rounds[i].StatsBySecondaries(PlayerStamp, OpponentStamp, SparringObjectiveType.None);
				Rounds[i].Strikes(PlayerStamp, OpponentStamp);
				Rounds[i].StrikeDefense(PlayerStamp, OpponentStamp);
				Rounds[i].Takedowns(PlayerStamp, OpponentStamp);
				Rounds[i].Targets(PlayerStamp, OpponentStamp);
				Rounds[i].CagePositions(PlayerStamp, OpponentStamp);
				Rounds[i].Weaknesses(PlayerStamp, OpponentStamp);
				Rounds[i].MoveCount(PlayerStamp, OpponentStamp);
				Rounds[i].CombatMinigames(PlayerStamp, OpponentStamp);
				Rounds[i].BiggestHit(PlayerStamp, OpponentStamp);
				Rounds[i].MovesInTurn(PlayerStamp, OpponentStamp);
			}
			
			OpponentStamp.CalculatePercentages();
			PlayerStamp.CalculatePercentages();
		}
		
		/// <summary>
		/// Adds each round's move counts without clearing the stamps first.
		/// </summary>
		public void MoveCount()
		{
			for (int i = 0; i < Rounds.Count; ++i)
			{
				Rounds[i].MoveCount(PlayerStamp, OpponentStamp);
			}
		}
	}
}
