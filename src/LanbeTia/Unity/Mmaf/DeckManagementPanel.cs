/*
 * Drives the deck-building screen: a browse panel of available skills and a deck panel of equipped
 * ones, both SkillDeckPanel instances wired to the same drag handlers. Filter, autofill, clear,
 * save and stats requests arrive as events from DeckNavigation, and each deck change is followed
 * by repopulating the deck panel and refreshing DeckSummary and the save button. A drag runs grab,
 * then hold on each frame, then drop, sharing the cloned card in m_HeldCard. The drop outcome
 * depends on whether the card came from the deck and whether the pointer ended over the deck
 * panel. Tutorial stages gate selecting and dragging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class DeckManagementPanel : HudPanel
	{
		/// <summary>
		/// Hover effects loop while a held card is over the deck panel, with the Full variant used
		/// when a browse card would not fit; the drop effects play once on release.
		/// </summary>
		[SerializeField] private UiEffect m_FxDeckHoverAdd;
		[SerializeField] private UiEffect m_FxDeckHoverFull;
		[SerializeField] private UiEffect m_FxDeckDropAdd;
		[SerializeField] private UiEffect m_FxDeckDropFull;
		[SerializeField] private UiEffect m_FxDeckDropComplete;

		private DeckNavigation m_Navigation;
		private SkillDeckPanel m_SkillPanel, m_DeckPanel;
		private DeckSummary m_DeckSummary;
		/// <summary>
		/// The floating clone being dragged, or null when no drag is in progress; grab only clones
		/// when this is null, and drop clears it.
		/// </summary>
		private SkillDeckTile m_HeldCard;

		/// <summary>
		/// Starts as a new filter in Awake and is later replaced by the instance DeckNavigation
		/// sends with FilterUpdated.
		/// </summary>
		private DeckFilterSet m_Filter;
		private Deck m_Deck;

		public event Action<Skill> InspectSkill = delegate { };
		public event Action ShowStats = delegate { };

		#region Monobehaviour

		protected override void Awake()
		{
			base.Awake();

			m_Navigation = m_Transform.FindComponent<DeckNavigation>("Navigation");

			m_SkillPanel = m_Transform.FindComponent<SkillDeckPanel>("Browse/SkillPanel");
			m_DeckPanel = m_Transform.FindComponent<SkillDeckPanel>("Deck/SkillPanel");
			m_DeckSummary = GetComponentInChildren<DeckSummary>();

			AssignPanelEvents(m_SkillPanel);
			AssignPanelEvents(m_DeckPanel);

			m_Navigation.FilterUpdated += OnFilterUpdated;
			m_Navigation.AutofillDeck += OnAutofill;
			m_Navigation.ClearDeck += OnClearDeck;
			m_Navigation.SaveDeck += SaveDeck;
			m_Navigation.ShowStats += OnShowStats;

			// Setup initial filter
			m_Filter = new DeckFilterSet();
		}

		/// <summary>
		/// Turns every effect off at start so none shows until a drag triggers it.
		/// </summary>
		private void Start()
		{
			m_FxDeckHoverAdd.SetActive(false);
			m_FxDeckHoverFull.SetActive(false);
			m_FxDeckDropAdd.SetActive(false);
			m_FxDeckDropFull.SetActive(false);
			m_FxDeckDropComplete.SetActive(false);
		}

		#endregion

		#region HudPanel

		public override void Preshow(TransitionDirection direction)
		{
			base.Preshow(direction);

			// Backward - refresh both panels
			if (direction == TransitionDirection.Backward)
			{
				// Update levels
				var tiles = m_SkillPanel.Tiles;
				// Tiles from both panels are gathered so levels are updated in one pass; tiles
				// without an Item are removed first so the level lookup never reads a null Item.
				tiles.AddRange(m_DeckPanel.Tiles);
				tiles.RemoveAll(t => t.Item == null);
				// Each tile takes the fighter's current level for its skill, so the displayed
				// tiles can be refreshed without repopulating the panels.
				tiles.ForEach(t => { t.Item.SetLevel(GameState.Fighter.Skills.GetLevel(t.Id)); });
				m_SkillPanel.RefreshDisplayedTiles();
				m_DeckPanel.RefreshDisplayedTiles();

				RefreshHighlighted();
			}
		}

		public override void Show(TransitionDirection direction, Action callback)
		{
			// callback is given to a Task created with a count of 2; base.Show and the refresh
			// path (or the direct Increment when not moving forward) each call Increment once.
			Task t = new Task(2, callback);
			base.Show(direction, t.Increment);

			// Forward - refresh both panels
			if (direction == TransitionDirection.Forward)
				RefreshPanels(t.Increment);

			else
				t.Increment();
		}

		#endregion

		public void Initialise(Deck deck)
		{
			m_Deck = deck;

			m_SkillPanel.Initialise(m_Deck);
			m_DeckPanel.Initialise(m_Deck);
		}

		/// <summary>
		/// Tutorial steps use this to target the first card in the deck panel.
		/// </summary>
		public SkillTile GetFirstDeckTile()
		{
			return m_DeckPanel.Tiles[0];
		}

		private void RefreshSkillPanel(Action callback)
		{
			// Browse tiles come from the filter applied to the full skill data, while the deck
			// panel only filters the deck's own skills.
			m_SkillPanel.Populate(m_Filter.GetSkillsFromData(), TransitionDirection.None, callback);

			// Refresh markers
			RefreshHighlighted();
		}

		private void RefreshDeckPanel(Action callback)
		{
			// Retrieve current skills
			List<Skill> skills = m_Filter.FilterSkills(m_Deck.Skills, false);

			// Remove duplicate skills
			skills = skills.Distinct(new DeckComparer()).ToList();

			// Populate deck panel
			m_DeckPanel.Populate(skills, TransitionDirection.None, callback);

			// Update Deck UI
			m_Deck.UpdateDeckTitle();
			// IsFull is passed as the summary's valid flag, so the count shows green for a full
			// deck and red otherwise.
			m_DeckSummary.Refresh(m_Deck.Name, m_Deck.Count, m_Deck.IsFull);

			// Update save button
			m_Navigation.UpdateSave(m_Deck);
		}

		private void RefreshPanels(Action callback)
		{
			// The deck panel refresh starts only once the browse panel has finished populating,
			// and it receives callback, so callback fires after both are done.
			RefreshSkillPanel(() => RefreshDeckPanel(callback));
		}

		private void RefreshHighlighted()
		{
			// Marks browse tiles for skills the fighter has flagged as new; OnSeenSkill clears a
			// skill's flag and calls this again.
			m_SkillPanel.SetHighlighted(GameState.Fighter.Skills.GetNew());
		}

		private void ForceRefreshPanels()
		{
			// Input stays off until the chained refresh of both panels calls back, so no card can
			// be grabbed from a half-populated panel.
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			RefreshPanels(() => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
		}

		#region Deck interactions

		private void AssignPanelEvents(SkillDeckPanel panel)
		{
			// Long press and grab need the source panel, so their handlers are lambdas that
			// capture it; hold and drop work from m_HeldCard instead.
			panel.LongPress += tile => OnSkillLongPress(panel, tile);
			panel.Grabbed += tile => OnSkillGrabbed(panel, tile);
			panel.Holding += OnSkillHolding;
			panel.Dropped += OnSkillDropped;
			panel.Selected += OnSkillSelected;
		}

		private void AutofillDeck()
		{
			Singleton<MMAFAnalytics>.Instance.Button("deckAutofill");

			// The autofilled deck is saved immediately, then both panels are rebuilt with input
			// blocked.
			m_Deck.Autofill(GameState.Fighter);
			SaveDeck();

			ForceRefreshPanels();
		}

		private void AddToDeck(Skill skill)
		{
			// A full deck takes no skill; the deck-full dialog appears only the first time,
			// guarded by the FirstTime flag, and later attempts show nothing from here.
			if (!m_Deck.IsFull)
			{
				m_Deck.AddSkill(skill, GameState.Fighter);
				OnDeckUpdated();
			}

			else
			{
				if (!GameState.User.FirstTime.Has(FirstTime.DeckFull))
				{
					GameState.User.FirstTime.Finish(FirstTime.DeckFull);
					var dialog = CanvasSingleton<Dialogger>.Instance.Info();
					dialog.SetText("deck-full");
				}
			}
		}

		private void SaveDeck()
		{
			// Stores the deck on the fighter, pushes the whole game state to the server and shows
			// a save toast.
			GameState.Fighter.Decks.SaveDeck(m_Deck);
			GameState.SaveToServer();
			CanvasSingleton<Toaster>.Instance.AddSlice(ToastFactory.GameStateSave());
		}

		private void OnDeckUpdated()
		{
			// A deck edit does not change which skills pass the filter, so browse tiles are
			// refreshed in place, while the deck panel is rebuilt with input blocked until it
			// finishes.
			m_SkillPanel.RefreshDisplayedTiles();

			// Refresh deck panel
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			RefreshDeckPanel(() => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
		}

		private void OnSeenSkill(Skill skill)
		{
			GameState.Fighter.Skills.RemoveChanged(skill.Id);
			RefreshHighlighted();
		}

		#endregion

		#region Event handling

		private void OnFilterUpdated(DeckFilterSet filter)
		{
			// Takes the sent filter as it is and rebuilds both panels against it.
			m_Filter = filter;
			ForceRefreshPanels();
		}

		private void OnShowStats()
		{
			Singleton<MMAFAnalytics>.Instance.Button("deckStats");
			ShowStats.AttemptInvoke();
		}

		private void OnAutofill()
		{
			AutofillDeck();
		}

		private void OnClearDeck()
		{
			var dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
			dialog.SetText("deck-delete");
			// Nothing is cleared unless the dialog's primary button fires.
			dialog.BtnPrimary += () => 
			{
				dialog.Close();
				m_Deck.Clear();
				ForceRefreshPanels();
			};
		}

		private void OnSkillSelected(SkillDeckTile tile)
		{
			// If deck tut is complete, allow player to inspect skill again
			// Or, if it's currently playing the upgrading move stage
			bool tutorialComplete = TutorialManager.Instance.IsDeckComplete();
			bool upgradingDeck = TutorialManager.Instance.GetDeckStage() == DeckStage.UpgradingMove;

			if (tutorialComplete || upgradingDeck)
			{
				// Block any basic skill interaction in the tutorial
				if (tile.Item.Move.Discipline != Discipline.Basic)
				{
					InspectSkill.Invoke(tile.Item);
					OnSeenSkill(tile.Item);
				}
				else if (!GameState.User.FirstTime.Has(FirstTime.DeckBasicLevel))
				{
					// The first tap on a basic skill shows the deck-basic-inspect dialog once;
					// later taps only play the tile's basic animation.
					GameState.User.FirstTime.Finish(FirstTime.DeckBasicLevel);
					var dialog = CanvasSingleton<Dialogger>.Instance.Info();
					dialog.SetText("deck-basic-inspect");
				}
				else
				{
					tile.PlayBasicAnimation();
				}
			}
		}

		private void OnSkillLongPress(SkillDeckPanel panel, SkillDeckTile tile)
		{
			// Scroll to similar card in the other panel
			SkillDeckPanel otherPanel = m_DeckPanel;
			// The target is whichever panel the pressed tile is not in; input is blocked until the
			// scroll finishes.
			if (panel == m_DeckPanel)
				otherPanel = m_SkillPanel;
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			otherPanel.ScrollTo(tile.Id, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
		}

		private void OnSkillGrabbed(SkillDeckPanel panel, SkillDeckTile tile)
		{
			// Block dragging distractor cards in the tutorial
			if (TutorialManager.Instance.IsDeckComplete() ||
				TutorialManager.Instance.GetDeckStage() == DeckStage.AddingMove)
			{
				// Only one card can be held at a time; a grab while one is held is ignored.
				if (m_HeldCard == null)
				{
					tile.RemoveStack();
					OnSeenSkill(tile.Item);

					// Clone after end of frame, which allows the first stack be removed
					this.WaitForEndOfFrame(() => m_HeldCard = panel.CloneCard(tile, m_Transform));
				}
			}
		}

		private void OnSkillHolding(Interaction eventData)
		{
			if (m_HeldCard != null)
			{
				// Begin tile fx when hovering
				bool isHoveringOver = IsOverDeckPanel();
				if (isHoveringOver)
				{
					// Highlight if decks is full
					bool equipped = m_HeldCard.GetComponent<SkillBrowseTile>() == null;
					// A clone without SkillBrowseTile is treated as a deck card; only a browse
					// card can fail to fit, so only it gets the full-deck hover effect.
					bool isFull = m_Deck.IsFull;
					
					if (!equipped && isFull)
						BeginLoopingFx(m_FxDeckHoverFull);

					else
						BeginLoopingFx(m_FxDeckHoverAdd);
				}
				else
				{
					m_FxDeckHoverFull.Stop();
					m_FxDeckHoverAdd.Stop();
				}

				// Animate card while grabbing/dragging
				Vector2 vel = eventData.DeltaPos / Time.deltaTime;
				// Pointer velocity in pixels per second is scaled by 0.1 and clamped to ±20
				// degrees: moving right at 300 px/s gives 30, which is clamped to 20.
				float pitch = MathsExtensions.Clamp(vel.x * 0.1f, -20, 20);
				float roll = MathsExtensions.Clamp(vel.y * 0.1f, -20, 20);
				// The card eases toward the target tilt by deltaTime*6 per frame (about 0.1 at 60
				// fps), so it lags and settles smoothly before being placed at the pointer.
				float speed = Time.deltaTime * 6;
				Quaternion rotation = Quaternion.Euler(roll, -pitch, 0);
				RectTransform root = m_HeldCard.Root;
				root.localRotation = Quaternion.Slerp(root.localRotation, rotation, speed);
				root.anchoredPosition = eventData.CurrentPos;
			}
		}

		private void OnSkillDropped(Interaction eventData)
		{
			if (m_HeldCard != null)
			{
				// Get original panel
				bool equipped = m_HeldCard.GetComponent<SkillBrowseTile>() == null;

				// Check current panel
				bool hoverOver = IsOverDeckPanel();
				// Fullness is sampled before the drop is applied, so the effects below can tell a
				// drop that filled the deck from one made when it was already full.
				bool deckFound = m_Deck.IsFull;

				// Play full deck sfx reject if held skill is not equipped and deck is full
				if (hoverOver && !equipped && m_Deck.IsFull)
					m_FxDeckDropFull.Play();

				// Get tile from draggable
				SkillDeckTile originalTile = m_DeckPanel.Find(m_HeldCard.Item.Id);
				// The source tile is looked up in the deck panel for a deck card and in the browse
				// panel otherwise, then reset: its level is restored, its effects stopped and its
				// display refreshed.
				if (!equipped)
					originalTile = m_SkillPanel.Find(m_HeldCard.Item.Id);

				if (originalTile != null)
				{
					originalTile.Item.SetLevel(originalTile.Item.GetCurrentLevel());
					originalTile.StopAllFxInside();
					originalTile.Refresh();
				}

				// Skill just added to the deck
				if (!equipped && hoverOver)
				{
					// AddToDeck changes nothing when the deck is full, but the clone is still
					// dropped here.
					AddToDeck(m_HeldCard.Item);
					m_HeldCard.DropCard();
				}

				// Skill just removed from the deck
				else if (equipped && !hoverOver)
				{
					// A deck card released anywhere off the deck panel is removed from the deck.
					m_Deck.RemoveSkill(m_HeldCard.Item);
					m_HeldCard.DropCard();
					OnSeenSkill(m_HeldCard.Item);
					OnDeckUpdated();

					// Remove stack tutorial
					OnDeckRemoveTutorial();
				}

				// Delete clone
				else
				{
					// Reached for a browse card released outside the deck panel or a deck card
					// released back onto it; the clone is destroyed and the deck is unchanged.
					m_HeldCard.DestroyCard();

					// Refused drop, augment tutorial
					if (equipped && hoverOver)
						OnDeckDroppedTutorial();
				}

				// Remove held card
				m_HeldCard = null;

				// Play fx
				if (hoverOver)
				{
					// A deck card put back on the deck plays the add effect; a browse card plays
					// complete if this drop filled the deck and add if space remains, and if the
					// deck was already full only the full effect played above.
					if (equipped)
						m_FxDeckDropAdd.Play();

					// Check if deck is already full
					else if (!deckFound)
					{
						if (m_Deck.IsFull)
							m_FxDeckDropComplete.Play();

						else
							m_FxDeckDropAdd.Play();
					}
				}

				// Stop hover fx
				m_FxDeckHoverFull.Stop();
				m_FxDeckHoverAdd.Stop();
			}
		}

		#endregion

		#region Tutorials

		private void OnDeckRemoveTutorial()
		{
			// Runs only while the deck tutorial is unfinished, and moves the stage to
			// UpgradingMove, which OnSkillSelected checks.
			if (!TutorialManager.Instance.IsDeckComplete())
			{
				TutorialManager.Instance.SetDeckStage(DeckStage.UpgradingMove);

				SkillTile firstTile = GetFirstDeckTile();
				string id = "tse4";
				var tse = GameState.User.Tutorial.GetSpecialEvent(id);
				var fx = tse.FxInfo.Cycles[1].Fx[0];
				// The tutorial effect's path is formatted with the first deck tile's id so it
				// targets that card.
				fx.FormatPath(firstTile.Id);

				var dialog = TutorialManager.Instance.Special(id, false, false);
				dialog.Closed += () => 
				{
					// After the dialog closes, the tile becomes the last sibling so it draws above
					// the others under the hand pointer.
					firstTile.transform.SetAsLastSibling();
					TutorialManager.Instance.Hand("hand36", null, firstTile.Id);
				};
			}
		}

		private void OnDeckDroppedTutorial()
		{
			if (!TutorialManager.Instance.IsDeckComplete())
			{
				SkillTile firstTile = GetFirstDeckTile();
				firstTile.transform.SetAsLastSibling();
				TutorialManager.Instance.Hand("hand35", null, firstTile.Id);
			}
		}

		#endregion

		#region Fx

		private void BeginLoopingFx(UiEffect fx)
		{
			// Called on every hold frame, so the loop is started only when it is not already
			// playing.
			if (!fx.IsPlaying)
				fx.Loop();
		}

		#endregion

		#region Helpers

		private bool IsOverDeckPanel()
		{
			List<RaycastHit> raycasts = PrefabSingleton<ButtonManager>.Instance.RaycastAtCurrentMousePosition(true);
			for (int i = 0; i < raycasts.Count; i++)
			{
				// A hit counts when its parent carries the deck panel; the first match ends the
				// search.
				SkillDeckPanel panel = raycasts[i].transform.parent.GetSafeComponent<SkillDeckPanel>();
				if (panel == m_DeckPanel)
					return true;
			}
			return false;
		}

		#endregion
	}

	public class DeckComparer : IEqualityComparer<Skill>
	{
		public DeckComparer() { }

		/// <summary>
		/// Skills are equal when their Ids match, and GetHashCode hashes the same Id so Distinct
		/// groups them; both arguments must be non-null.
		/// </summary>
		public bool Equals(Skill x, Skill y)
		{
			return x.Id == y.Id;
		}

		public int GetHashCode(Skill obj)
		{
			return obj.Id.GetHashCode();
		}
	}
}
