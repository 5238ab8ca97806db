/*
 * Shows a leaderboard of ranked fighters. A caller fills it with Initialise and then Show, or
 * calls SetAsLoading to show an empty list with the spinner running. Show fills the inner
 * RankedFighterPanel, highlights and selects the player's own fighter, and raises EquipFighter
 * with the player's customisation. Picking another tile raises EquipFighter with that fighter's
 * customisation. The fighter chosen last is kept in m_CurrentFighter and sent through FightFighter
 * when the fight button is pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class LeaderboardFighterPanel : HudPanel
	{
		#region Events

		/// <summary>
		/// Subscribers receive the customisation to display and a callback to run when they are
		/// done. The empty default delegate lets the event be raised without a null check.
		/// </summary>
		public event Action<CustomiseState, Action> EquipFighter = delegate { };
		public event Action<RankedFighter> FightFighter = delegate { };

		#endregion

		#region Fields

		// Components
		private RankedFighterPanel m_FighterPanel;
		private RectButton m_BtnFight;

		// Data
		private List<RankedFighter> m_Fighters;
		private RankedFighter m_CurrentFighter;

		#endregion

		#region Setup/Teardown

		protected override void Awake()
		{
			base.Awake();

			// Content Pane
			m_FighterPanel = GetComponentInChildren<RankedFighterPanel>();
			m_FighterPanel.Selected += OnFighterSelected;

			// Buttons
			m_BtnFight = m_Transform.FindComponent<RectButton>("BtnSpinner/BtnFight");
		}

		#endregion

		#region Logic

		/// <summary>
		/// Show switches the spinner off, so the spinner is turned on only after Show has been
		/// called.
		/// </summary>
		public void SetAsLoading(Action callback)
		{
			Initialise(new List<RankedFighter>());
			Show(TransitionDirection.None, callback);
			ToggleSpinner(true);
		}

		public void Initialise(List<RankedFighter> fighters)
		{
			m_Fighters = fighters;
		}

		public override void Show(TransitionDirection direction, Action callback)
		{
			// The callback goes to a Task of 3. Its Increment is handed to base Show, Populate and
			// EquipFighter.
			var task = new Task(3, callback);
			base.Show(direction, task.Increment);

			ToggleSpinner(false);

			// Start up the down list
			var fighterId = GameState.Fighter.Id;
			m_FighterPanel.Populate(m_Fighters, direction, task.Increment);
			m_FighterPanel.SetHighlighted(fighterId);
			m_FighterPanel.SetSelected(fighterId);
			m_CurrentFighter = m_Fighters.FindById(fighterId);

			// Change the fighter, here we will use your own fighter
			EquipFighter(GameState.Fighter.Customisation, task.Increment);

			UpdateBtnFight();
		}

		public void ScrollToMe(Action callback)
		{
			m_FighterPanel.ScrollTo(GameState.Fighter.Id, callback);
		}

		public void SnapToMe()
		{
			m_FighterPanel.SnapTo(GameState.Fighter.Id);
		}

		private void UpdateBtnFight()
		{
			m_BtnFight.SetActive(false);
		}

		public void Refresh()
		{
			m_FighterPanel.RefreshDisplayedTiles();
		}

		#endregion

		#region UI Event Handlers

		public void OnBtnFight(Interaction eventData)
		{
			FightFighter(m_CurrentFighter);
		}

		private void OnFighterSelected(RankedFighterTile tile)
		{
			// Selecting the tile that is already selected does nothing. Otherwise input stays off
			// until the equip callback turns it back on.
			if (m_FighterPanel.SelectedId != tile.Id)
			{
				ButtonManager.Instance.ToggleInput(false);

				// Change the fighter
				EquipFighter(tile.Item.Profile.Customisation, () => ButtonManager.Instance.ToggleInput(true));

				m_FighterPanel.SetSelected(tile.Item);
				m_CurrentFighter = tile.Item;

				UpdateBtnFight();
			}
		}

		#endregion

		#region UI Control functions
		public void ToggleSpinner(bool state)
		{
			if (m_FighterPanel != null)
				m_FighterPanel.ToggleLoader(state);
		}

		public void ToggleMessage(string message)
		{
			if (m_FighterPanel != null)
				m_FighterPanel.ToggleMessage(message);
		}
		#endregion
	}
}
