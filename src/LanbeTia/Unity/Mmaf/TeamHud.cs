/*
 * Runs the team selection screen. It fills the tile panel with every team, highlights the current
 * team, and shows the buy button only while a different team is selected. Switching spends
 * SwitchCost, sets the new team, and chains environment, music and camera steps back to the gym
 * screen.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TeamHud : HudController
	{
		[SerializeField] CurrencySprites m_CurrencyIcons = null;

		private TeamTilePanel m_TeamPanel = null;
		private RectTransform m_BtnBuy = null;
		private Image m_ImgCostIcon = null;
		private Text m_TxtCost = null;

		private Team m_SelectedTeam = null;
		/// <summary>
		/// A single fixed switch price. The cost text formats it with "N0", so 50000 shows with
		/// group separators, such as 50,000 in English cultures.
		/// </summary>
		public static readonly Cost SwitchCost = new Cost(CurrencyType.Soft, 50000);

		protected override void Awake()
		{
			base.Awake();

			m_TeamPanel = GetComponentInChildren<TeamTilePanel>();
			m_TeamPanel.Selected += OnTeamSelected;

			m_BtnBuy = m_Transform.FindRect("Banner/BtnBuy");
			m_ImgCostIcon = m_BtnBuy.FindComponent<Image>("ImgIcon");
			m_TxtCost = m_BtnBuy.FindComponent<Text>("TxtCost");
		}

		public override void BeginHud()
		{
			base.BeginHud();

			BeginScreen();
		}

		protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
		{
			// Expects two increments: one from the base BeginScreen callback and one from panel
			// population. The base is passed false for input, so input comes back on only here,
			// once both have finished.
			Task task = new Task(2, () =>
			{
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
				callback.AttemptInvoke();
			});

			base.BeginScreen(false, task.Increment);

			RefreshScreen(task.Increment);

			m_ImgCostIcon.sprite = m_CurrencyIcons.GetImage(SwitchCost.Type);
			m_TxtCost.text = SwitchCost.Price.ToString("N0");
		}

		protected override void LeaveScreen()
		{
			ToScreen<FighterProfileHud>();
		}

		public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback)
		{
			// The callback fires only when both the base transition and the panel transition have
			// completed.
			Task task = new Task(2, callback);

			base.Transition(type, direction, task.Increment);

			m_TeamPanel.Transition(type, direction, task.Increment);
		}

		private void RefreshScreen(System.Action callback)
		{
			List<Team> teams		= Data.Instance.Teams.AllTeams;
			Team currentTeam		= GameState.Fighter.Team.CurrentTeam;
			TransitionDirection d	= TransitionDirection.Forward;

			m_TeamPanel.Populate(teams, d, callback);
			m_TeamPanel.SetHighlighted(currentTeam.Id);

			// Selection is reset to the current team, so RefreshButtons hides the buy button after
			// every refresh.
			m_SelectedTeam = currentTeam;

			RefreshButtons();
		}

		private void RefreshButtons()
		{
			// Compares the selected team with the current team by reference.
			bool teamOwned = m_SelectedTeam == GameState.Fighter.Team.CurrentTeam;
			m_BtnBuy.SetActive(!teamOwned);
		}

		public void OnSwitchTeam(Interaction eventData)
		{
			if(SwitchCost.CanAfford())
			{
				DialogConfirm dialog = CanvasSingleton<Dialogger>.Instance.Confirm();

				dialog.SetTitle("team-switch");
				dialog.SetText("team-switch", m_SelectedTeam.Name);

				dialog.BtnPrimary += () =>
				{
					SwitchCost.Spend();
					GameState.Fighter.Team.SetTeam(m_SelectedTeam);

					MonoSingleton<SceneController>.Instance.CloseDialogOnLoad = false;
					// Each step starts in the previous step's callback: the void environment, the
					// gym environment, the gym music, then the Flythrough camera path. After that,
					// the gym is scrolled to the discipline-select hotspot and the GymHud is
					// shown. The dialog closes as soon as the chain has been started.
					ToEnvironment("VoidEnvironment", TransitionDirection.Backward, () =>
					{
						ToEnvironment("GymEnvironment", TransitionDirection.Backward, () =>
						{
							PrefabSingleton<MusicMan>.Instance.ToScreen(typeof(GymHud).Name, () =>
							{ 
								MonoSingleton<CameraMan>.Instance.PlayPath("Flythrough", 0f, 1f, () =>
								{
									GymController gym = MonoSingleton<SceneController>.Instance.GetEnvironment<GymController>();
									HotspotMarker spot = gym.FindHotspot(typeof(DisciplineSelectHud));
									gym.SetScroll(spot.Time);

                                    ToScreen<GymHud>(false);
									MonoSingleton<SceneController>.Instance.SetLastPath<GymHud>();
								});
							});
						}, false);
					}, true);

					dialog.Close();
				};
			}
			else
			{
				CanvasSingleton<Dialogger>.Instance.NotEnoughFunds("switching teams", SwitchCost.Type, m_TopBar);
			}
		}

		private void OnTeamSelected(TeamTile tile)
		{
			// Taps on the current team, or on the tile that is already selected, are ignored.
			if(GameState.Fighter.Team.CurrentTeam.Id != tile.Id && m_TeamPanel.SelectedId != tile.Id)
			{
				m_TeamPanel.SetSelected(tile.Id);

				m_SelectedTeam = tile.Item;

				RefreshButtons();
			}
		}
	}
}
