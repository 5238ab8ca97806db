/*
 * Runs the multi-panel fighter creation screen. Start builds a fresh profile, hands it and the
 * preview controller to every creation panel, and subscribes to their UpdateFighter events so
 * edits re-dress the preview fighter. Breadcrumbs and the continue button move between panels.
 * Finish fills in the starting location, nickname, skin, equipment, welcome message, disciplines
 * and skills, then adds the fighter, saves, switches the active fighter and loads the gym. If the
 * tutorial is incomplete, Awake replaces this component with the tutorial subclass before any
 * setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FighterCreationHud : PanelController
{
	protected FighterProfile m_Profile;
	protected RectButton m_BtnContinue;
	protected RectButton m_BtnFinish;
	protected RectButton m_BtnSpinner;
	
	private List<FighterCreationPanel> m_CreationPanels;
	protected ChooseDisciplinePanel m_DisciplinePanel;
	protected ChooseTeamPanel m_TeamPanel;
	
	private CreationTopBar m_CreationBar;
	private FighterCreationController m_Fighter;

	protected override List<string> FighterNames
	{
		get { return new List<string>() { "Fighter" }; }
	}

	protected override string TitleKey
	{
		// Appends the current panel's object name without "Choose", lowercased; e.g. a panel named
		// "ChooseTeam" yields the base key plus "-team".
		get { return base.TitleKey + "-" + m_CurrentPanel.name.Replace("Choose", string.Empty).ToLower(); }
	}

	protected override bool GlutenIntolerant
	{
		get { return true; }
	}

	protected override bool AutoLocaliseTitle
	{
		get { return true; }
	}

	protected override void Awake ()
	{
		// A true result means this component was destroyed and replaced, so the rest of Awake must
		// not run on it.
		if (CheckTutorial()) return;

		base.Awake();

		m_Fighter = m_FighterController as FighterCreationController;
		m_CreationBar = m_TopBar as CreationTopBar;
		m_CreationBar.CrumbSelected += OnCrumbSelected;
		
		m_BtnSpinner = m_Transform.FindComponent<RectButton>("BtnSpinner");
		m_BtnContinue = m_Transform.FindComponent<RectButton>("BtnContinue");
		m_BtnFinish = m_Transform.FindComponent<RectButton>("BtnFinish");

		// The cast assumes every entry in m_Panels is a FighterCreationPanel.
		m_CreationPanels = m_Panels.Extract(p => (FighterCreationPanel) p);
		m_DisciplinePanel = GetComponentInChildren<ChooseDisciplinePanel>();
		m_TeamPanel = GetComponentInChildren<ChooseTeamPanel>();

		// The discipline panel is given the continue button; the tutorial subclass hands it the
		// finish button instead.
		m_DisciplinePanel.SetBtnContinue(m_BtnContinue);
	}

	protected override void Start ()
	{
		base.Start();
		
		SceneManager.Instance.Environment.FindFighters(typeof(FighterManagementHud).Name).ToggleActive(false);
		
		SetFighterProfile();
		
		// Subscribing before Initialise means an UpdateFighter raised during Initialise already
		// reaches OnUpdateFighter; panels receive the preview controller only afterwards, in
		// SetFighter.
		m_CreationPanels.ForEach(p => p.UpdateFighter += OnUpdateFighter);
		m_CreationPanels.ForEach(p => p.Initialise(m_Profile));
		m_CreationPanels.ForEach(p => p.SetFighter(m_Fighter));
		
		m_CreationBar.ToggleBreadcrumbs(true);
		m_BtnContinue.SetActive(true);
		m_BtnFinish.SetActive(false);

		if (GameState.User.Tutorial.Complete) MMAFAnalytics.Instance.FighterCreation("start");

		BeginScreen();
	}

	protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
	{
		base.BeginScreen(enableInput, callback);
		
		// Breadcrumbs are refreshed after the base screen setup so they match m_PanelIndex.
		m_CreationBar.UpdateCrumbs(m_PanelIndex);
	}

	protected override void LeaveScreen ()
	{
		ToScreen<FighterPresetHud>(true, TransitionDirection.Backward);
	}
	
	protected virtual void SetFighterProfile()
	{
		m_Profile = new FighterProfile(FighterPresetHud.Selected);
	}

	protected virtual bool CheckTutorial()
	{
		if (!GameState.User.Tutorial.Complete) 
		{
			Destroy(this);
			gameObject.AddComponent<TutorialFighterCreationHud>();
			return true;
		}
		
		return false;
	}

	protected override void OnChangingLayer()
	{
		// Both buttons stay non-interactable during the switch until OnSwitchOutComplete restores
		// them.
		m_BtnContinue.ToggleInteractable(false);
		m_BtnFinish.ToggleInteractable(false);
		PrefabSingleton<VoiceManager>.Instance.StopDiscipline();
		UpdateTopBar();
		
		base.OnChangingLayer();
	}
	
	protected override void OnSwitchOutComplete()
	{
		m_BtnFinish.ToggleInteractable(true);
		m_BtnContinue.Toggle(true);
		
		base.OnSwitchOutComplete();
		
		// Continue shows on every panel but the last, and finish shows only on the last.
		bool last_panel = m_CurrentPanel == m_Panels.Last();
		m_BtnContinue.SetActive(!last_panel);
		m_BtnFinish.SetActive(last_panel);

		RefreshTopBarTitle();
	}
	
	protected void UpdateTopBar()
	{
		m_CreationBar.UpdateCrumbs(m_PanelIndex);
		
		// The discipline and team panels put toast text in the bar; every other panel shows
		// breadcrumbs.
		if (m_Panels[m_PanelIndex] == m_DisciplinePanel) m_CreationBar.SetToastText("creation-disciplines");
		else if (m_Panels[m_PanelIndex] == m_TeamPanel) m_CreationBar.SetToastText("creation-teams");
		else m_CreationBar.ToggleBreadcrumbs(true);
	}
	
	private void OnCrumbSelected(CreationBreadcrumb crumb)
	{
		HudPanel panel = GetPanelAtIndexAs<HudPanel>(crumb.Index);
		// Tapping the crumb of the panel already shown does nothing.
		if (panel != m_CurrentPanel) JumpToPanel(panel);
	}

	public void OnBtnContinue(Interaction eventData)
	{
		MoveToNextLayer();
	}
	
	public virtual void OnBtnFinish(Interaction eventData)
	{
		// Input stays off through the save; only the server-error path turns it back on.
		ButtonManager.Instance.ToggleInput(false);
		
		CreateFighter();
		ContinueFinish();
	}

	private void CreateFighter()
	{
		// setup location
		m_Profile.State.SetLocation(m_Profile.Team.CurrentTeam.MainLocation);

		// setup nickname
		m_Profile.Nickname.OwnNickname(m_Profile.Nickname.CurrentId);

		// setup skin colour
		BrowseableVariation skin_one = m_Profile.Customisation.SkinColour;
		// The profile's skin colour variation is turned into a stock variant with the same id
		// before it is applied.
		BrowseableVariant skin_two = Data.Instance.Stock.GetSkinVariant(skin_one.Id);
		m_Profile.Customisation.SetSkin(skin_two);

		// setup equipment
		List<BrowseableVariant> equipment = m_Profile.Customisation.GetCurrentItems();
		for (int i = 0; i < equipment.Count; i++)
		{
			m_Profile.Inventory.OwnEquipment(equipment[i].Id);
		}

		// setup initial message
		MessageState initial_message = MessageFactory.Welcome();
		m_Profile.Messages.AddMessage(initial_message, false);

		// setup disciplines and skills
		List<Discipline> disciplines = m_Profile.State.PrimaryDisciplines;
		disciplines.ForEach(d => m_Profile.Training.UnlockDiscipline(d));
		// Starting skills are looked up from the chosen primary disciplines after those
		// disciplines are unlocked.
		List<Skill> starting = Data.Instance.Skills.GetStarting(disciplines);
		m_Profile.Skills.AddSkills(starting);

		// add to game state
		GameState.User.AddFighter(m_Profile);

		GameState.User.SetStatus(PlayerStatus.InGym, false);

		if (GameState.User.Tutorial.Complete)
		{
			MMAFAnalytics.Instance.FighterCreation("nickNameSelect:" + m_Profile.Nickname.CurrentId);
			// Reads the first two primary disciplines, so at least two are expected here.
			MMAFAnalytics.Instance.FighterCreation("disciplineSelect:1:" + disciplines[0].ToString());
			MMAFAnalytics.Instance.FighterCreation("disciplineSelect:2:" + disciplines[1].ToString());
			MMAFAnalytics.Instance.FighterCreation("teamSelect:" + m_Profile.Team.CurrentTeam.Id);
		}
	}
	
	protected void ContinueFinish()
	{GameState.SaveToCache();
		GameState.SaveToServer(() =>
		{
			Kimura.Instance.SwitchFighter(GameState.User.ActiveFighter, 
				() =>
				{
					Screenshotter.Instance.CaptureMugshot(null);
					LoadEnvironment();
				}, 
				() => 
				{
					Dialog dialog = Dialogger.Instance.Info();
					dialog.SetTitle("Server Error");
					dialog.SetText(Kimura.Message);
					dialog.SetBtnPrimaryText("Continue");
					dialog.BtnPrimary += () => {Dialogger.Instance.DestroyDialog(); Screenshotter.Instance.CaptureMugshot(null); LoadEnvironment();};
					ButtonManager.Instance.ToggleInput(true);
				});
		});
	}

	protected virtual void LoadEnvironment()
	{			
		ToEnvironment("GymEnvironment", TransitionDirection.Forward, () => {
			ToScreen<GymHud>();}, true);
	}

	/// <summary>
	/// Left empty, so server messages are not handled on this screen.
	/// </summary>
	protected override void HandleServerMessage()
	{ }

	protected void OnUpdateFighter(System.Action callback)
	{
		// Re-dresses the preview fighter from the profile's current customisation and passes the
		// panel's callback through.
		m_Fighter.SetEquipment(m_Profile.Customisation, callback);
	}
}
