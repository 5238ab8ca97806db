/*
 * Holds the turns of one round and forwards each statistic request to every turn in order, so each
 * turn adds its share into the two FighterStamps passed in. AddNewTurn both appends a turn and
 * makes it CurrentTurn, so results added through AddResultToTurn go to the turn added last. The
 * integer totals sum the per-turn values and return 0 for a round with no turns.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class RoundStamp
	{
		/// <summary>
		/// Turns in the order they were added; after AddNewTurn the last one is CurrentTurn.
		/// </summary>
		public List<TurnStamp> Turns;
		public TurnStamp CurrentTurn;
		
		public RoundStamp()
		{
			Turns = new List<TurnStamp>();
		}
		
		public void AddNewTurn()
		{
			CurrentTurn = new TurnStamp();
			Turns.Add(CurrentTurn);
		}
		
		/// <summary>
		/// Requires AddNewTurn first; before any turn exists, CurrentTurn is null and this throws.
		/// </summary>
		public void AddResultToTurn(CruncherResult result)
		{
			CurrentTurn.AddResult(result);
		}
		
		/// <summary>
		/// MatchStamp passes the player stamp as left and the opponent stamp as right.
		/// </summary>
		public void HealthTotal(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].HealthTotal(left, right);
			}
		}
		
		public void Strikes(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].Strikes(left, right);
			}
		}
		
		public void StrikeDefense(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].StrikeDefense(left, right);
			}
		}
		
		public void Takedowns(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].Takedowns(left, right);
			}
		}
		
		public void StatsBySecondaries(FighterStamp left, FighterStamp right, SparringObjectiveType type)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].StatsBySecondaries(left, right, type);
			}
		}
		
		public void Targets(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].Targets(left, right);
			}
		}
		
		public void NoDamageRecieved(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].NoDamageRecieved(left, right);
			}
		}
		
		public void CagePositions(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].CagePositions(left, right);
			}
		}
		
		public void StaminaUsed(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].StaminaUsed(left, right);
			}
		}
		
		public void Weaknesses(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].Weaknesses(left, right);
			}
		}
		
		public void CombatMinigames(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].CombatMinigames(left, right);
			}
		}
		
		public void BiggestHit(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].BiggestHit(left, right);
			}
		}
		
		public void MovesInTurn(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].MovesInTurn(left, right);
			}
		}
		
		public void MoveCount(FighterStamp left, FighterStamp right)
		{
			for (int i = 0; i < Turns.Count; ++i)
			{
				Turns[i].MoveCount(left, right);
			}
		}
		
		/// <summary>
		/// A plain sum over turns: two turns reporting 3 and 4 moves give 7.
		/// </summary>
		public int MovesUsed()
		{
			int count = 0;
			for (int i = 0; i < Turns.Count; ++i)
			{
				count += Turns[i].MovesUsed();
			}
			return count;
		}
		
		public int DamageTaken()
		{
			int count = 0;
			for (int i = 0; i < Turns.Count; ++i)
			{
				count += Turns[i].DamageTaken();
			}
			return count;
		}
		
		public int DamageDealt()
		{
			int count = 0;
			for (int i = 0; i < Turns.Count; ++i)
			{
				count += Turns[i].DamageDealt();
			}
			return count;
		}
		
		public int DamageBlocked()
		{
			int count = 0;
			for (int i = 0; i < Turns.Count; ++i)
			{
				count += Turns[i].DamageBlocked();
			}
			return count;
		}
	}
}
