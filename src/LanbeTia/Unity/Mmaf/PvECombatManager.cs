using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Handles player vs AI combat
	/// </summary>
	public class PvECombatManager : CombatManager
	{
		private Timer m_WaitTimer;
		/// <summary>
		/// Shows the network icon briefly at random moments in ranked quick matches so the computer
		/// opponent looks like a live player.
		/// </summary>
		private Timer m_FakeNetwork;

		//---------------------------------------------------------------------
		public PvECombatManager() : base()
		{

		}

		//---------------------------------------------------------------------
		// All references and objects should get initialised in here
		protected override void Awake()
		{
			base.Awake();

			m_WaitTimer = new Timer(UpdateAiLock);
			m_WaitTimer.Toggle(false);
			m_WaitTimer.Reset();

			m_FakeNetwork = new Timer(UpdateFakeNetwork);
			// The network icon first shows one second after the timer is enabled; after that it
			// repeats at the same interval.
			m_FakeNetwork.Initialise(1);
			m_FakeNetwork.Toggle(false);
			m_FakeNetwork.Reset();
		}

		//---------------------------------------------------------------------
		public override void Initialise(CombatFighterManager controller)
		{
			//Setup the combat screen
			base.Initialise(controller);

			// Create the correct type of ai for the difficulty of this match
			m_OpponentAi = Singleton<Data>.Instance.Combat.CreateComputerAi(m_Match.Difficulty, m_Match.Opponent, Singleton<CombatInfo>.Instance.Info.Style);

			// Set the fixed positions
			m_PlayerAi.SetPosition(Singleton<CombatInfo>.Instance.Info.PlayerPos);
			m_OpponentAi.SetPosition(Singleton<CombatInfo>.Instance.Info.OpponentPos);
			
			//Assign opponent to each
			m_PlayerAi.SetOpponent(m_OpponentAi);
			m_OpponentAi.SetOpponent(m_PlayerAi);

			// Set the draw
			var drawtype = Singleton<CombatInfo>.Instance.Info.PlayerDrawType;
			// Basic draws are changed to Deck when the player's deck is full.
			if(drawtype == DrawType.Basic && m_PlayerAi.Fighter.Deck.IsFull)
			{
				drawtype = DrawType.Deck;
			}
			m_PlayerAi.SetDraw(drawtype);
			m_OpponentAi.SetDraw(Singleton<CombatInfo>.Instance.Info.OpponentDrawType);

			// Sparring it handled by the sparring coroutine
			if(m_Match.Type != MatchType.Sparring)
			{
				// Sparring matches skip this because the sparring coroutine starts the round
				// itself.
				StartRound();
			}
		}

		//---------------------------------------------------------------------
		protected override void Update()
		{
			base.Update();

			m_WaitTimer.Update(Time.deltaTime);

			// Update fake randomness to multiplayer
			if(m_Match.Location == GameLocation.RankedQuick && m_Match.Result.Winner == null && m_Hud.CanPerformExchange)
			{
				m_FakeNetwork.Update(Time.deltaTime);
			}
		}

		//---------------------------------------------------------------------
		protected override void GetNewSkills(System.Action callback)
		{
			GetSkills(callback);
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// This is being sent off too early because matchover is figured out 
		/// at the start of the match
		/// </summary>
		protected override void EndMatch()
		{
			// Ranked quick results go into the user's history only for a decided outcome, not for
			// None or NoContest.
			if(m_Match.Location == GameLocation.RankedQuick && m_Match.MatchOver && 
				m_Match.Result.WinMethod != WinType.None && m_Match.Result.WinMethod != WinType.NoContest)
			{
				GameState.User.History.AddMatch(m_Match, string.Empty);
			}

			base.EndMatch();
		}

		//---------------------------------------------------------------------
		public override void OnLockPressed()
		{
	 		base.OnLockPressed();

			// The AI locks early only when it has not locked yet and its think timer is still
			// running.
			if (!m_RightLock && m_WaitTimer.IsEnabled)
			{
				// In ranked quick the AI keeps its own timing and does not speed up when the
				// player locks.
				if(m_Match.Location != GameLocation.RankedQuick)
				{
					//Player's use more time if it's large
					if(m_TurnTimer.GetTimeLeft() > 2)
					{
						m_WaitTimer.Toggle(false);
						m_WaitTimer.Reset();
						// With more than 2 seconds left, the AI waits half a second after the
						// player so the lock does not look instant.
						this.WaitFor(0.5f, UpdateAiLock);
					}
					else
					{
						//Instantly if 2 seconds left
						UpdateAiLock();
					}
				}
			}
			
		}

		//---------------------------------------------------------------------
		private void UpdateAiLock()
		{
			PrefabSingleton<SFXManager>.Instance.Lock();
			m_Director.Commentary(CommType.Lock, false);
			m_WaitTimer.Toggle(false);
			m_WaitTimer.Reset();
			m_RightLock = true;

			CheckLocks();
		}

		//---------------------------------------------------------------------
		private void UpdateFakeNetwork()
		{
			m_FakeNetwork.Toggle(false);
			m_FakeNetwork.Reset();

			CanvasSingleton<Server>.Instance.ToggleNetworkIcon(true);

			// The icon stays on for 0.1 to 0.3 seconds, then the one second cycle restarts.
			this.WaitFor(Utilities.GetRandom(0.1f, 0.3f), () => {
				CanvasSingleton<Server>.Instance.ToggleNetworkIcon(false);
				m_FakeNetwork.Toggle(true);	
			});
		}

		//---------------------------------------------------------------------
		protected override void StartTurn()
		{
			base.StartTurn();

			//Timer for the AI to "think"
			m_WaitTimer.Reset();
			m_FakeNetwork.Toggle(true);

			float actor = Utilities.GetRandom(3, 7);
			if(m_Match.Location != GameLocation.RankedQuick)
			{
				var thoughtful = (OpponentAi as ThoughtfulAi);
				if(thoughtful != null)
				{
					float time = thoughtful.TimerPercent;
					// TimerPercent scales a 20 second range; for example 0.25 gives a 5 second
					// think time.
					actor = time * 20;
				}
				else
				{
					var calculating = OpponentAi as CalculatingAi;

					if(calculating != null)
					{
						float time = calculating.TimerPercent;
						actor = time * 20;
					}
				}
			}
			else
			{
				float time = (float)Utilities.GetRandom(0.1, 0.7);
				// Ranked quick uses 0.1 to 0.7 times 20, which gives 2 to 14 seconds.
				actor = time * 20;
			}

			m_WaitTimer.Initialise(actor);

			// wait for both fighters to be "ready" before starting the timer for the turn
			System.Action callback = () =>
			{
				this.WaitFor(0.1f, () =>
				{
					m_Hud.ShowSkills(true);
					m_Hud.ToggleSkills(true);
					UpdateSkills();
					m_TurnTimer.Reset();
					m_TurnTimer.Toggle(true);
					m_Hud.ToggleTimer(true);
					m_Hud.ToggleLock(true);
					// The think timer starts together with the turn timer, so the AI's time counts
					// from when skills are shown.
					m_WaitTimer.Toggle(true);
				});
			};

			GetNewSkills(callback);
		}

		//---------------------------------------------------------------------
		protected override void OnTurnComplete()
		{
			List<CombatSkillItem> skills = m_Hud.GetPlayerSkills();

			m_LeftTurn.SetSkills(skills);
			// The player's chosen skills must be set before the opponent chooses, because
			// SetOpponentSkills passes them to the AI.
			SetOpponentSkills();
			m_RightTurn.SetSkills(m_Hud.GetOpponentSkills());

			base.OnTurnComplete();
		}

		//---------------------------------------------------------------------
		private void SetOpponentSkills()
		{
			// suuuuuper hacky and gross, but necessary, the ai has to know what move you just used before it uses one
			
			List<Skill> playerTurn = new List<Skill>();
			for (int i = 0; i < m_LeftTurn.ChosenSkills.Count; ++i)
			{
				playerTurn.Add(m_LeftTurn.ChosenSkills[i].Skill);
			}

			// Gives the AI the player's moves for this turn so ChooseMoves can react to them.
			m_PlayerAi.SetChosen(playerTurn);

			ComputerAi opponentAi = (ComputerAi)m_OpponentAi;

			// Get the moves to select
			List<Skill> toSelect = opponentAi.ChooseMoves();
			for (int i = 0; i < toSelect.Count; ++i)
			{
				// Stop when you run out of space or opponent runs out of skills
				if (m_RightTurn.RemainingStamina == 0
					|| i >= m_OpponentAi.Skills.Count)
				{
					break;
				}

				List<CombatSkillItem> skills = m_Hud.GetOpponentSkills();
				for (int j = 0; j < skills.Count; ++j)
				{
					// If you have a skill selected
					if (toSelect[i] == skills[j].Skill
						&& skills[j].IsSelected == false)
					{
						m_Hud.HighlightOpponentSkill(j, true);
						m_RightTurn.AddItem(toSelect[i].Stamina);
						break;
					}
				}
			}
		}

		//---------------------------------------------------------------------
		protected override void MoveImpact(CruncherResult result)
		{
			base.MoveImpact(result);

			// Intro to weakness
			bool completedTutorial = PrefabSingleton<TutorialManager>.Instance.IsComplete();
			bool shownWeakness = GameState.User.Onboarding.ShownWeakness;
			bool hasWeakness = m_Match.Player.ActiveEffects.HasWeakness() || m_Match.Opponent.ActiveEffects.HasWeakness();
			// Friend and ranked quick matches never show the weakness tutorial.
			bool isOtherMatch = m_Match.Location != GameLocation.Friend && m_Match.Location != GameLocation.RankedQuick;

			if (m_Match.Location != GameLocation.RankedQuick && completedTutorial && !shownWeakness && hasWeakness && isOtherMatch)
			{
				PrefabSingleton<TutorialManager>.Instance.Special("tse2", false, true);
				// Marked complete right away so the weakness tutorial shows only once.
				GameState.User.Onboarding.CompleteWeakness();
			}
		}

		//---------------------------------------------------------------------
		protected override void LeaveCombat()
		{
			if (m_Match.Location == GameLocation.Story && m_Match.Result.Winner == m_Match.Player && Singleton<CombatInfo>.Instance.StoryFriend != null)
			{
				// Empty callbacks are passed because nothing here waits on the result of Overtake.
				MonoSingleton<Kimura>.Instance.Overtake(Singleton<CombatInfo>.Instance.StoryFriend, () => { }, () => { });	// just incase
				Singleton<CombatInfo>.Instance.StoryFriend = null;
			}

			// Stops the think timer so UpdateAiLock cannot fire after leaving combat.
			m_WaitTimer.Toggle(false);
			base.LeaveCombat();
		}

		//---------------------------------------------------------------------
		//---------------------------------------------------------------------
		protected override void OnIBROver()
		{
			base.OnIBROver();
		}

		//---------------------------------------------------------------------
		protected override void IBRHack()
		{
			// Both locks are forced on, so the between-round break resolves right away in this
			// mode.
			m_PlayerIbrLock = true;
			m_OpponentIbrLock = true;
			CheckIbrLocks();
		}

		//---------------------------------------------------------------------
		protected override void CheckIbrLocks()
		{
			m_OpponentIbrLock = true;
			m_PlayerIbrLock = true;
			base.CheckIbrLocks();
		}
	}
}
