/*
 * Scores miscellaneous quest requirements. It covers login state, a win with an optional finishing
 * secondary, round count, and several per-match stats from the tracker's fighter stamp. Each
 * enabled check can clear success and adds to a shared count. The base location check runs first,
 * and a failing status is returned immediately. The stamp-based checks are skipped when the
 * tracker has no stamp.
 */
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class QuestMiscRequirement : QuestRequirement
	{
		#region Serialized Fields
		
		[SerializeField]
		private bool m_Login;
		
		[SerializeField]
		private bool m_Won;

		[SerializeField]
		private SecondaryType m_Secondary;

		/// <summary>
		/// A value of zero or below turns the round check off. Otherwise the match must have at
		/// least this many rounds.
		/// </summary>
		[SerializeField]
		private int m_Round;

		/// <summary>
		/// A value of -1 or lower turns this check off. Any other value, zero included, must equal
		/// the stamp's health total exactly.
		/// </summary>
		[SerializeField]
		private int m_Health;

		/// <summary>
		/// Uses the same sentinel as health: -1 or lower turns it off. Otherwise the number of
		/// offence moves must match exactly.
		/// </summary>
		[SerializeField]
		private int m_Attacks;

		[SerializeField]
		private bool m_Block;

		[SerializeField]
		private bool m_Damage;

		[SerializeField]
		private bool m_Hit;

		[SerializeField]
		private bool m_KORecover;
		
		#endregion

		#region Properties
		
		public override QuestType Type
		{
			get { return QuestType.Misc; }
		}
		
		#endregion

		#region Public Methods
		
		public override RequirementStatus Update(object trackerObj)
		{
			int count = 0;
			bool success = true;
			
			if(trackerObj != null)
			{
				QuestTracker tracker = trackerObj as QuestTracker;
				if(tracker != null)
				{
					RequirementStatus status = base.Update(trackerObj);
					if(!status.Success)
						return status;
					
					if(m_Login)
					{
						bool login = GameState.User.Network.LoggedIn;
						if(!login)
							success = false;
						
						count += login ? 1 : 0;
					}
					
					if(m_Won)
					{
						bool won = Singleton<CombatInfo>.Instance.JustWon;
						if(!won)
							success = false;
						
						if(m_Secondary != SecondaryType.None)
						{
							// The finishing-move test needs the match, the stamp, the last turn
							// and the final move. If any of these is null, the test is skipped and
							// the win alone decides.
							Match match = Singleton<CombatInfo>.Instance.Match;
							if(match != null)
							{
								MatchStamp stamp = match.Stamp;
								if(stamp != null)
								{
									var turn = stamp.GetLastTurn();
									if(turn != null)
									{
										var skill = turn.GetPlayerFinalMove();
										if(skill != null && !skill.HasActiveSecondary(m_Secondary))
										{
											success = false;
										}
									}
								}
							}
						}

						// At this point, success also reflects the login check above. So a win
						// after a failed login adds 0.
						count += success ? 1 : 0;
					}
					
					if(m_Round > 0 && Singleton<CombatInfo>.Instance.Match != null && Singleton<CombatInfo>.Instance.Match.Rounds != null)
					{
						int rounds = Singleton<CombatInfo>.Instance.Match.Rounds.Count;
						if(rounds < this.m_Round)
							success = false;
						
						count += rounds;
					}
					
					if(tracker.Stamp != null)
					{
						if(this.m_Health > -1)
						{
							int health = tracker.Stamp.HealthTotal;
							if(health != this.m_Health)
								success = false;
							
							count += health;
						}
						
						if(m_Attacks > -1)
						{
							// Counts the MoveCount keys whose move is an offence move. Each key
							// counts once however often it was used, so three uses of one attack
							// give 1.
							var moves = tracker.Stamp.MoveCount.Keys;
							int offenceMoves = 0;
							foreach(var move in moves)
							{
								if(move.Move.Category == Category.Offence)
									offenceMoves++;
							}
							
							if(offenceMoves != this.m_Attacks)
								success = false;
							
							count += success ? 1 : 0;
						}
						
						if(m_Block)
						{
							// Blocked and dealt damage are read for m_Secondary, which can be
							// None.
							int block = tracker.Stamp.StatsBySecondaries.GetStat(SecondaryInfoType.DamageBlocked, m_Secondary);
							if(block < this.Max)
								success = false;
							
							count += block;
						}
						
						if(m_Damage)
						{
							int damage = tracker.Stamp.StatsBySecondaries.GetStat(SecondaryInfoType.DamageDealt, m_Secondary);
							if(damage < this.Max)
								success = false;
							
							count += damage;
						}
						
						if(m_Hit)
						{
							int hit = tracker.Stamp.BiggestHit;
							if(hit < this.Max)
								success = false;
							
							count += hit;
						}
						
						if(m_KORecover)
						{
							int ko = tracker.Stamp.KoDefended;
							if(ko < this.Max)
								success = false;
							
							count += ko;
						}
					}
				}
			}

			return new RequirementStatus(success, count, this.m_Set);
		}
		
		#endregion
	}
}
