/*
 * Turns the deck screen's controls into events: button handlers raise AutofillDeck, ClearDeck,
 * SaveDeck and ShowStats, while discipline picks and filter edits raise FilterUpdated with the
 * shared DeckFilterSet. ResetFilters builds a fresh filter, fills the discipline list from the
 * valid and unlocked disciplines and selects its first entry. UpdateSave, called after each deck
 * refresh, records the fullness that both the save button and the autofill handler use.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class DeckNavigation : HudPanel
	{
		private DeckFilterPanel m_FilterPanel;
		private FilterPanel m_DisciplinePanel;

		private RectButton m_BtnSave;

		private DeckFilterSet m_Filter;
		private bool m_FilterShown;
		private bool m_IsFull;

		public event Action<DeckFilterSet> FilterUpdated = delegate { };
		public event Action AutofillDeck = delegate { };
		public event Action ClearDeck = delegate { };
		public event Action SaveDeck = delegate { };
		public event Action ShowStats = delegate { };

		#region Monobehaviour

		protected override void Awake()
		{
			base.Awake();

			m_FilterPanel = GetComponentInChildren<DeckFilterPanel>();
			// m_Filter is read when the event fires, so after a reset the new filter instance is
			// the one sent.
			m_FilterPanel.FilterChanged += () => FilterUpdated.Invoke(m_Filter);

			m_DisciplinePanel = GetComponentInChildren<FilterPanel>();
			m_DisciplinePanel.Selected += OnDisciplineSelected;

			// Grab UI elements
			m_BtnSave = m_Transform.FindComponent<RectButton>("Bottom/Right/BtnSave");

			// remove Deck filter panel
			m_SubPanels.Remove(m_FilterPanel);
		}

		/// <summary>
		/// Runs after Awake has found the sub-panels it initialises.
		/// </summary>
		private void Start()
		{
			ResetFilters();
		}

		#endregion

		#region HudPanel

		public override void Show(TransitionDirection direction, Action callback)
		{
			base.Show(direction, callback);

			// Show filter subpanel
			if (direction == TransitionDirection.Forward)
				m_FilterPanel.Preshow(direction);
		}

		#endregion

		public void UpdateSave(Deck deck)
		{
			m_IsFull = deck.IsFull;
			// The save button is enabled only for a full deck.
			m_BtnSave.Toggle(m_IsFull);
		}

		#region Helpers

		private void ResetFilters()
		{
			m_Filter = new DeckFilterSet();

			// Get disciplines
			var disciplines = GetFilterDisciplines();
			m_DisciplinePanel.Initialise(disciplines);
			// The first entry is always the None that GetFilterDisciplines inserts, so a reset
			// filter starts on None.
			m_Filter.UpdateDiscipline(disciplines[0]);

			// Reset filters
			m_FilterPanel.Initialise(m_Filter);
		}

		#endregion

		#region Event listening

		public void OnBtnAutofill(Interaction eventData)
		{
			if (!m_IsFull)
			{
				var dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
				dialog.SetText("deck-autofill");
				// Handlers run in subscription order, so autofill happens before the dialog
				// closes; the event's current delegate is added as a value at this point.
				dialog.BtnPrimary += AutofillDeck;
				dialog.BtnPrimary += dialog.Close;
			}

			else
			{
				var dialog = CanvasSingleton<Dialogger>.Instance.Info();
				dialog.SetText("deck-full");
			}
		}

		public void OnBtnClear(Interaction eventData)
		{
			ClearDeck.AttemptInvoke();
		}

		public void OnBtnSave(Interaction eventData)
		{
			SaveDeck.AttemptInvoke();
		}

		public void OnBtnStats(Interaction eventData)
		{
			ShowStats.AttemptInvoke();
		}

		public void OnBtnFilter(Interaction eventData)
		{
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			// m_FilterShown flips immediately, while input stays off until the show or exit
			// transition calls back.
			if (!m_FilterShown)
				m_FilterPanel.Show(TransitionDirection.Forward, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
			else
				m_FilterPanel.Transition(TransitionType.Exit, TransitionDirection.Forward, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
			m_FilterShown = !m_FilterShown;
		}

		public void OnBtnReset(Interaction eventData)
		{
			ResetFilters();
			FilterUpdated.AttemptInvoke(m_Filter);
		}

		private void OnDisciplineSelected(GameData data)
		{
			m_Filter.UpdateDiscipline(data);
			FilterUpdated.AttemptInvoke(m_Filter);
		}

		#endregion

		#region Helper

		private static List<GameData> GetFilterDisciplines()
		{
			List<Discipline> unlockedDisciplines = GameState.Fighter.Training.GetUnlockedDisciplines();
			List<Discipline> validDeckDisciplines = Deck.GetValidDeckDisciplines();
			// Drops disciplines that exist in training data but are not unlocked, and keeps ones
			// unknown to training data: [A, B, C] with B known and locked gives [A, C], then
			// [None, A, C].
			for (int i = 0; i < validDeckDisciplines.Count; i++)
			{
				bool isUnlocked = unlockedDisciplines.Contains(validDeckDisciplines[i]);
				bool disciplineExists = Singleton<Data>.Instance.Training.IsValidDiscipline(validDeckDisciplines[i]);
				if (disciplineExists && !isUnlocked)
				{
					validDeckDisciplines.RemoveAt(i);
					// Steps back so the element shifted into slot i is not skipped.
					i--;
				}
			}

			validDeckDisciplines.Insert(0, Discipline.None);

			return validDeckDisciplines.Extract(d => GetDiscipline(d));
		}

		private static GameData GetDiscipline(Discipline discipline)
		{
			// The id is the lowercase enum name, so Discipline.None becomes "none".
			return new GameData(discipline.ToString().ToLower(), discipline.ToLocalisedString());
		}

		#endregion
	}
}
