/*
 * Versus screen for a story fight node. It shows the node's last objective, the opponent and the
 * node's cost, and it only goes to combat after the cost is paid. SetNode must be called before
 * Show, and Initialise before the continue button is used, since both fields are dereferenced
 * without checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class StoryVersusPanel : VersusPanel
	{
		private LargeObjectiveItem m_Objective;
		private TopBar m_TopBar;
		private Text m_TxtCost;

		private FightNode m_Node;

		protected override void Awake()
		{
			base.Awake();

			m_Objective = GetComponentInChildren<LargeObjectiveItem>();
			m_TxtCost = m_BtnContinue.transform.FindComponent<Text>("TxtCost");
		}


		public override void Show(TransitionDirection direction, Action callback)
		{
			// The task is built with 2, matching the two calls below that receive task.Increment,
			// base.Show and SetOpponent. Its delegate reveals the fighters, enables continue, and
			// shows the tutorial hand only at the TrainingReward stage.
			var task = new Task(2, delegate
				{
					m_FighterPanel.ShowFighters(delegate
						{
							m_BtnContinue.Toggle(true);

							if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.TrainingReward)
							{
								PrefabSingleton<TutorialManager>.Instance.Hand("hand13");
							}

							callback.AttemptInvoke();
						});
				});

			base.Show(direction, task.Increment);

			m_Objective.Initialise(m_Node.Objectives.Last());

			SetOpponent(new FighterProfile(m_Node.Opponent), task.Increment);

			m_TxtCost.text = m_Node.Cost.Price.ToString("N0");
		}

		public void Initialise(TopBar topBar)
		{
			m_TopBar = topBar;
		}

		public void SetNode(FightNode node)
		{
			m_Node = node;
		}

		protected override void OnGoToCombat()
		{
			// When funds are short, the funds dialog is shown and combat does not start. Otherwise
			// the cost is spent and the top bar refreshed before the base raises ToCombat.
			if (m_Node.Cost.CanAfford())
			{
				m_Node.Cost.Spend();
				m_TopBar.UpdateFields();
				base.OnGoToCombat();
			}
			else
			{
				CanvasSingleton<Dialogger>.Instance.NotEnoughFunds(m_Node.Name, m_Node.Cost.Type, t => m_TopBar.ShowCurrencyDialog(t));
			}
		}
	}
}
