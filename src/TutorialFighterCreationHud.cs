/*
 * Runs fighter creation inside the tutorial as three visits chosen by the persistence stage.
 * Customise keeps the first four panels, Discipline keeps only the panel at index 4, and Team
 * keeps the panels from index 5. Each visit's finish applies only that stage's profile changes and
 * advances persistence. It then moves to the story map, or after the team stage follows the normal
 * save path. Input stays off until the tutorial dialog shown on entry closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialFighterCreationHud : FighterCreationHud
{
	private bool m_DialogShown;

	protected override string TitleKey
	{
		get 
		{
			// Lowercases the type name, drops its first eight characters and strips "hud";
			// "TutorialFighterCreationHud" becomes "fightercreation".
			string name = GetType().Name.ToLower().Remove(0, 8).Replace("hud", string.Empty);
			return name + "-" + m_CurrentPanel.name.Replace("Choose", string.Empty).ToLower();
		}
	}
	
	protected override string SubtitleKey
	{
		get { return GetType().Name.ToLower().Remove(0, 8).Replace("hud", string.Empty); }
	}
	
	protected override string FighterHolderName
	{
		// Resolves to the base class name, so both huds use the same holder name.
		get { return typeof(FighterCreationHud).Name; }
	}

	protected override void Awake ()
	{
		base.Awake();
		
		// Input is re-enabled only when the tutorial dialog opened in BeginScreen closes.
		ButtonManager.Instance.ToggleInput(false);
		m_BtnContinue.OnTap.End.AddListener(OnBtnContinue);
		m_BtnSpinner.OnTap.Begin.AddListener(OnFighterTap);
		m_BtnSpinner.OnDrag.Hold.AddListener(OnFighterDrag);
		m_BtnFinish.OnTap.End.AddListener(OnBtnFinish);
	}

	protected override void Start()
	{
		// All panels are hidden before the list is trimmed, so removed panels stay hidden.
		m_Panels.ForEach(obj => obj.Toggle(false));
		
		TutorialStage persistence = GameState.User.Tutorial.GetPersistence();
		if (persistence == TutorialStage.Customise) 
		{
			MMAFAnalytics.Instance.Tutorial("fighterCreation:Start1");
			// Removes indices 4 and 5, leaving the customise panels 0 to 3.
			m_Panels.RemoveRange(4, 2);
		}
		else if (persistence == TutorialStage.Discipline) 
		{
			MMAFAnalytics.Instance.Tutorial("fighterCreation:Start2");
			// Removing index 5 first and then 0 to 3 leaves only the original index 4, the
			// discipline panel.
			m_Panels.RemoveAt(5);
			m_Panels.RemoveRange(0, 4);
			m_DisciplinePanel.SetBtnContinue(m_BtnFinish);
		}
		else if (persistence == TutorialStage.Team) 
		{
			MMAFAnalytics.Instance.Tutorial("fighterCreation:Start3");
			m_Panels.RemoveRange(0, 5);
		}
		
		base.Start();
		
		// Later stages have a single panel, so only finish is shown.
		if (persistence == TutorialStage.Discipline || persistence == TutorialStage.Team) 
		{
			m_BtnContinue.SetActive(false);
			m_BtnFinish.SetActive(true);
		}
		
		UpdateTopBar();
	}

	protected override void SetFighterProfile()
	{
		TutorialStage persistence = GameState.User.Tutorial.GetPersistence();
		if (persistence == TutorialStage.Discipline || persistence == TutorialStage.Team)
		{
			// Later stages keep editing the existing fighter rather than a new profile.
			m_Profile = GameState.Fighter;
		}
		else
		{
			base.SetFighterProfile();
		}
	}

	protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
	{
		TutorialStage persistence = GameState.User.Tutorial.GetPersistence();
		// The task runs once count increments arrive: one from the base BeginScreen, and one from
		// OnUpdateFighter in the Discipline or Team stage. Discipline therefore waits for 2.
		int count = persistence > TutorialStage.Customise ? 2 : 1;
		
		Task task = new Task(count, () => 
		{
			// The tutorial dialog appears only on the first entry; m_DialogShown is set in its
			// close callback.
			if (!m_DialogShown) 
			{
				GameState.User.Tutorial.UpdateEventIndex();
				PrefabSingleton<Dialogger>.Instance.TutorialEvent(delegate {
					m_DialogShown = true;
					ButtonManager.Instance.ToggleInput(true);
					callback.AttemptInvoke();});
			}
			else
			{
				callback.AttemptInvoke();
			}
		});
		
		base.BeginScreen(false, task.Increment);
		
		if (persistence == TutorialStage.Discipline || persistence == TutorialStage.Team) 
			OnUpdateFighter(task.Increment);
	}

	protected override void GoToPrevious()
	{
		TutorialStage persistence = GameState.User.Tutorial.GetPersistence();
		// Going back from a later stage leaves the screen; only the Customise stage steps back
		// through panels.
		if (persistence != TutorialStage.Customise) LeaveScreen();
		else base.GoToPrevious();
	}

	protected override void LeaveScreen ()
	{
		// Leaving is ignored while a dialog is open.
		if (Dialogger.Instance.ActiveDialog == null) 
		{
			ToScreen<TitleHud>();
		}
	}

	protected override void LoadEnvironment()
	{			
		ToEnvironment("GymEnvironment", TransitionDirection.Forward, delegate 
		{
			PrefabSingleton<MusicMan>.Instance.StopAllMusic();
			PrefabSingleton<VoiceManager>.Instance.TutorialFlyThrough();
			CameraMan.Instance.PlayPath("Flythrough", 0f, 1f, () => ToScreen<GymHud>(false));
		}, true);
	}

	protected override bool CheckTutorial()
	{
		return false;
	}

	public override void OnBtnFinish(Interaction eventData)
	{
		TutorialStage persistence = GameState.User.Tutorial.GetPersistence();
		if (persistence == TutorialStage.Customise) 
		{
			// The finish button is disabled so it cannot be tapped again during the transition.
			eventData.Button.ToggleInteractable(false);
			
			// setup skin
			BrowseableVariation skin_one = m_Profile.Customisation.SkinColour;
			BrowseableVariant skin_two = Data.Instance.Stock.GetSkinVariant(skin_one.Id);
			m_Profile.Customisation.SetSkin(skin_two);
			
			// setup nickname
			m_Profile.Nickname.OwnNickname(m_Profile.Nickname.CurrentId);

			// setup equipment
			List<BrowseableVariant> equipment = m_Profile.Customisation.GetCurrentItems();
			for (int i = 0; i < equipment.Count; i++)
			{
				m_Profile.Inventory.OwnEquipment(equipment[i].Id);
			}

			// setup initial message
			MessageState initial_message = MessageFactory.Welcome();
			m_Profile.Messages.AddMessage(initial_message, false);

			// setup team
			m_Profile.Team.SetTeam(Data.Instance.Teams.GetTeam("tetut0"));

			// setup disciplines and skills
			m_Profile.State.SetDisciplines(new List<Discipline>());

			// add to game state
			GameState.User.AddFighter(m_Profile);

			// analytics
			MMAFAnalytics.Instance.Tutorial("nickNameSelect:" + m_Profile.Nickname.CurrentId);

			// Screenshot
			Screenshotter.Instance.CaptureMugshot(m_Profile);

			GoToMap();
		}
		else if (persistence == TutorialStage.Discipline)
		{
			PrefabSingleton<VoiceManager>.Instance.StopDiscipline();
			
			// setup disciplines and skills
			List<Discipline> disciplines = m_Profile.State.PrimaryDisciplines;
			disciplines.ForEach(d => m_Profile.Training.UnlockDiscipline(d));
			List<Skill> starting = Data.Instance.Skills.GetStarting(disciplines);
			// GameState.Fighter is the same profile here, because SetFighterProfile uses it in
			// this stage.
			GameState.Fighter.Skills.AddSkills(starting);

			// analytics
			MMAFAnalytics.Instance.Tutorial("disciplineSelect:1:" + disciplines[0].ToString());
			// Reads the first two primary disciplines, so two are expected by this stage.
			MMAFAnalytics.Instance.Tutorial("disciplineSelect:2:" + disciplines[1].ToString());
			
			Dialogger.Instance.CloseDialog(GoToMap);
		}
		else if (persistence == TutorialStage.Team)
		{
			// analytics
			MMAFAnalytics.Instance.Tutorial("teamSelect:" + m_Profile.Team.CurrentTeam.Id);
			
			Dialogger.Instance.CloseDialog(ContinueFinish);
		}

		// Persistence rises after every finish tap. This happens after the chosen branch has
		// started its transition or dialog close.
		GameState.User.Tutorial.IncreasePersistence();
	}
	
	private void GoToMap()
	{
		SceneManager.Instance.CloseDialogOnLoad = false;
		ToEnvironment("VoidEnvironment", TransitionDirection.Forward, () => { ToScreen<StoryHud>();}, true);
	}
}
