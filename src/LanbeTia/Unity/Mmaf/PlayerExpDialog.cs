/*
 * Sets up the experience screen after a fight, tutorial or training session. Initialise, called
 * from ExpDialog.Start, picks the experience total, winner flag and star count, and updates
 * quests. Once the stars finish, OnStarsComplete animates the exp bar, with level-ups played
 * through the bar's LevelUp event. One second after the bar ends, the dialog completes.
 * Completion, whether by skip or naturally, awards m_TotalExp to the fighter once.
 */
using System;
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class PlayerExpDialog : ExpDialog
	{
		[SerializeField]
		private AnimationEffect m_FxCharacterLevel;

		[SerializeField]
		private AnimationEffect m_FxTxtLevel;

		[SerializeField]
		private AnimationEffect m_FxBarLevel;

		[SerializeField]
		private AnimationEffect m_FxBarExp;

		private PlayerExpBar m_ExpBar;

		private int m_TotalExp;

		public PlayerExpDialog()
		{
		}

		protected override void Awake()
		{
			this.m_ExpBar = base.GetComponentInChildren<PlayerExpBar>();
			// The bar hands a callback to LevelUp, and OnLevelUp passes it to a Task counting
			// three level-up effects.
			this.m_ExpBar.LevelUp += new Action<Action>(this.OnLevelUp);
			base.Awake();
		}

		private int GetLoserXp(int exp)
		{
			// Half the reward rounded up; 25 gives 12.5, which becomes 13.
			return Mathf.CeilToInt((float)exp * 0.5f);
		}

		public override void Initialise()
		{
			this.m_TotalExp = 0;
			if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.CreateFighter)
			{
				this.m_IsWinner = true;
				this.m_Stars.ForEach((AnimationEffect s) => s.SetActive<AnimationEffect>(false));
				// -1 turns off star handling in ExpDialog; the stars are also deactivated on the
				// line above.
				this.m_StarCount = -1;
				this.m_TotalExp = 300;
			}
			else if (Singleton<TrainingInfo>.Instance.InTraining)
			{
				int expReward = Singleton<TrainingInfo>.Instance.Session.GetPlayerExp();
				this.m_Stars.ForEach((AnimationEffect s) => s.SetActive<AnimationEffect>(false));
				this.m_StarCount = -1;
				int starsAwarded = Singleton<TrainingInfo>.Instance.GetStarsAwarded(true);
				// A training session counts as won when at least one star was awarded.
				this.m_IsWinner = starsAwarded > 0;
				if (!this.m_IsWinner)
				{
					this.m_TotalExp = this.GetLoserXp(expReward);
				}
				else
				{
					this.m_TotalExp = expReward;
				}
				if (Singleton<TrainingInfo>.Instance.IsSparring)
				{
					QuestTracker.UpdateCombat();
				}
				else
				{
					QuestTracker.UpdateGameState();
				}
			}
			else
			{
				Match match = Singleton<CombatInfo>.Instance.Match;
				FightNode currentNode = Singleton<CombatInfo>.Instance.CurrentNode;
				if (currentNode != null)
				{
					if (!Singleton<CombatInfo>.Instance.JustWon)
					{
						Singleton<MMAFAnalytics>.Instance.StoryProgress(3, currentNode.Id, -1);
						this.m_TotalExp = this.GetLoserXp(currentNode.ExpReward);
						// A lost story fight keeps the stars in use but earns none, so all of them
						// stay hidden.
						this.m_StarCount = 0;
					}
					else
					{
						// The stars earned are the objectives completed in this match, and they
						// are saved on the story node.
						this.m_StarCount = currentNode.GetCompletedObjectives(match.Stamp).Count;
						GameState.Fighter.Story.SetNodeStars(currentNode.Id, this.m_StarCount);
						this.m_TotalExp = currentNode.ExpReward;
					}
				}
				else
				{
					// Outside the story, PvP and RankedQuick get formula rewards; any other
					// location leaves m_TotalExp at 0.
					if (match.Type == MatchType.PvP)
					{
						this.m_TotalExp = RewardFormula.OnlineFightExp();
					}
					else if (match.Location == GameLocation.RankedQuick)
					{
						this.m_TotalExp = RewardFormula.OfflineFightExp();
					}
					this.m_Stars.ForEach((AnimationEffect s) => s.SetActive<AnimationEffect>(false));
					this.m_StarCount = -1;
				}
				QuestTracker.UpdateCombat();
				Singleton<Data>.Instance.Achievements.UpdateActive(Singleton<CombatInfo>.Instance.Match.Stamp);
				this.m_IsWinner = match.Result.Winner == match.Player;
			}
		}

		protected override void OnComplete()
		{
			// Exp is awarded here, behind ExpDialog's completion guard, so it is given once even
			// if a skip and the natural end both occur.
			this.m_ExpBar.AwardExpToFighter(this.m_TotalExp);
			this.m_ExpBar.Refresh();
			base.OnComplete();
		}

		private void OnExpBarComplete()
		{
			// Pauses one second after the bar before completing.
			this.WaitFor(1f, new Action(this.AttemptComplete));
		}

		private void OnLevelUp(Action callback)
		{
			Task task = new Task(3, callback, null, null);
			this.m_FxCharacterLevel.Play(new Action(task.Increment));
			this.m_FxBarLevel.Play(new Action(task.Increment));
			this.ShowLevelUpText(1f, new Action(task.Increment));
		}

		protected override void OnStarsComplete()
		{
			int exp = this.m_ExpBar.Exp;
			this.m_ExpBar.AnimateExp(this.m_TotalExp, () => {
				// exp was captured before the animation; the bar effect plays only if the bar's
				// value changed, so a total of 0 goes straight on.
				if (this.m_ExpBar.Exp != exp)
				{
					this.m_FxBarExp.Play(new Action(this.OnExpBarComplete));
				}
				else
				{
					this.OnExpBarComplete();
				}
			});
		}

		public void OnTitleEnter()
		{
		}

		public void OnTitleExit()
		{
		}

		protected override void Start()
		{
			base.Start();
			this.m_ExpBar.Refresh();
		}

		private void ShowLevelUpText(float screenDuration, Action callback)
		{
			TransitionDirection transitionDirection = TransitionDirection.Forward;
			// Enters the level text, holds it for screenDuration seconds using the effect's own
			// timer, exits it, and then calls back.
			this.m_FxTxtLevel.Transition(TransitionType.Enter, transitionDirection, () => this.m_FxTxtLevel.WaitFor(screenDuration, () => this.m_FxTxtLevel.Transition(TransitionType.Exit, transitionDirection, callback)));
		}

		protected override void StopAnimations()
		{
			base.StopAnimations();
			// Also stops the bar and level-up effects, so a skip halts every running animation
			// before OnComplete awards exp.
			this.m_ExpBar.StopAnimating();
			this.m_FxCharacterLevel.Stop();
			this.m_FxTxtLevel.Stop();
			this.m_FxBarLevel.Stop();
			this.m_FxBarExp.Stop();
		}
	}
}
