/*
 * Lists the current quests, claims rewards for complete ones, and handles quest swaps. A refresh
 * turns input off, updates quest state, fills the first slots, repopulates the panel and
 * highlights complete quests. When asked, it then animates each tile's bar in turn before turning
 * input on again. Selecting a complete quest opens a reward dialog whose closing refreshes the
 * list and raises QuestClaimed. In the PurchaseEquipment tutorial stage, the reward dialog's
 * Closed closes this dialog and the tutorial stage advances.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class QuestDialog : Dialog
	{
		/// <summary>
		/// The empty default means raising the event needs no subscribers.
		/// </summary>
		public event Action QuestClaimed = delegate { }; 
		
		private QuestTilePanel m_QuestPanel;
		
		protected override void Awake()
		{
			base.Awake();
            
			m_QuestPanel = GetComponentInChildren<QuestTilePanel>();
			// These handlers are wired in Awake so that they are in place before Start's first
			// refresh.
			m_QuestPanel.Selected += OnQuestSelected;
			m_QuestPanel.Swap += OnQuestSwapped;

		}
		
		protected override void Start()
		{
			base.Start();

			PrefabSingleton<MusicMan>.Instance.Quests();

			Singleton<MMAFAnalytics>.Instance.Button("quest:opened");
            Singleton<MMAFAnalytics>.Instance.Tutorial("questsOpen:complete", false);

			RefreshQuestPanel(true);
		}
		
		private void RefreshQuestPanel(bool autoAnimateBars)
		{
			// Input turned off here is turned back on in OnQuestsPopulated's callback. With
			// autoAnimateBars false (the reward Closing path), that happens only when the reward
			// dialog's Closed handler calls OnQuestsPopulated outside the tutorial.
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			
			QuestTracker.UpdateGameState();
			
			// Fill in first quest slots if incomplete and refresh all quests..
			GameState.User.Quests.AddFirsts(GameState.User);

			List<Quest> allQuests     = Data.Instance.Quests.GetCurrent(false);
			List<QuestState>  states = allQuests.Extract(q => GameState.User.Quests.GetState(q.Id));
			
			// These are the ids of complete quests, which are highlighted after Populate is
			// called.
			List<string> ids = states.FindAll(s => s.IsComplete)
				.Extract(s => s.Id);

			m_QuestPanel.Populate(allQuests, TransitionDirection.None, () =>
			                                                           {
				                                                           if(autoAnimateBars)
				                                                           {
					                                                           OnQuestsPopulated();
				                                                           }
			                                                           });
            m_QuestPanel.SetHighlighted(ids);
		}

		private void AnimateQuestBars(int i, Action callback)
		{
			// Each tile's bar animation calls back into the next index, so the bars animate one
			// after another. With three tiles the chain is 0, 1, 2, and then the callback runs at
			// i = 3. With no tiles the callback runs at once.
			if(i < m_QuestPanel.Tiles.Count)
			{
				m_QuestPanel.Tiles[i].AnimateBar(() => AnimateQuestBars(i + 1, callback));
			}
			else
			{
				callback.AttemptInvoke();
			}
		}
		
		private void OnQuestsPopulated()
		{
			AnimateQuestBars(0, () =>
			                    {
			                        PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
			                        
			                        if(PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.PurchaseEquipment)
			                        {
				                        PrefabSingleton<TutorialManager>.Instance.Event();
			                        }
			                    });
		}

		private void OnQuestSelected(QuestTile tile)
		{
			if(tile.IsComplete)
			{
				bool isTutorial = PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.PurchaseEquipment;

				RewardDialog rewardDialog = CanvasSingleton<Dialogger>.Instance.Reward();
				rewardDialog.Initialise(tile.Item);
				// Closing refreshes without bar animation. Closed then either animates the bars or
				// closes this dialog.
				rewardDialog.Closing += () =>
				                        {
					                        RefreshQuestPanel(false);
					                        QuestClaimed.AttemptInvoke();
				                        };

				// isTutorial was read before SetStage below changes the stage, so the Closed
				// handler is chosen by the stage at the moment of selection.
				if(!isTutorial)
				{
					rewardDialog.Closed += OnQuestsPopulated;
				}
				else
				{
					rewardDialog.Closed += Close;
				}
				
				if(isTutorial)
				{
                    Singleton<MMAFAnalytics>.Instance.Tutorial("questsCollect:complete", false);
					PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.QuestReward);
				}
			}
			else
			{
				// An incomplete quest only shows an info dialog, using the same key for title and
				// text.
				Dialog nag = CanvasSingleton<Dialogger>.Instance.Info();
				nag.SetTitle("quests-incomplete");
				nag.SetText("quests-incomplete");
			}
		}

		private void OnQuestSwapped(QuestState state)
		{
			GameState.User.Quests.Swap(state);

			// Replenish
			Quest basic = Data.Instance.Quests.GetBasic();
			// After the swap, a basic quest from data is added for the user.
			GameState.User.Quests.Add(basic, GameState.User);

			// Log it
			Singleton<MMAFAnalytics>.Instance.Quest("skipped:" + state.Id);

			// This refresh animates the bars, which also turns input back on when the chain ends.
			RefreshQuestPanel(true);
		}
	}
}
