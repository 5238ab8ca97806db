using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public partial class Dialogger : PrefabSingleton<Dialogger>
{
	#region Standard dialogs
	
	[Header("Standard")]
	[SerializeField] private GameObject m_InfoDialog;
	[SerializeField] private GameObject m_ConfirmDialog;
	[SerializeField] private GameObject m_WaitingDialog;
	[SerializeField] private GameObject m_RateAppDialog;
	
	#endregion
	#region Loading
	
	[Header("Loading")]
	[SerializeField] private GameObject m_LoadingDialog;
	[SerializeField] private GameObject m_TrainingLoadingDialog;
	
	#endregion
	#region Specific Use Dialogs
	
	[Header("Specific Use")]
	[SerializeField] private GameObject m_CurrencyDialog;
	[SerializeField] private GameObject m_MessageDialog;
	[SerializeField] private GameObject m_SettingsDialog;
	[SerializeField] private GameObject m_PauseDialog;
	[SerializeField] private GameObject m_CreditsDialog;
	[SerializeField] private GameObject m_HelpDialog;
	[SerializeField] private GameObject m_QuestDialog;
	[SerializeField] GameObject m_StoryFight;
	[SerializeField] GameObject m_SessionOverview;
	[SerializeField] GameObject m_SponsorDialog;
	[SerializeField] GameObject m_MatchHistoryDialog;
	[SerializeField] GameObject m_SalePackDialog;
	[SerializeField] GameObject m_MagazineDialog;
	[SerializeField] GameObject m_SkillLevelDialog;
	
	#endregion
	#region Story
	
	[Header("Story")]
	[SerializeField] GameObject m_NarrativeDialog;
	[SerializeField] GameObject m_GatekeeperDialog;
	[SerializeField] GameObject m_GateOverviewDialog;
	[SerializeField] GameObject m_GateRewardDialog;
	
	#endregion
	#region Rankings
	
	[Header("Rankings")]
	[SerializeField] GameObject m_RankingLeagueDialog;
	[SerializeField] GameObject m_RankingProvingDialog;
	[SerializeField] GameObject m_RankingPointsDialog;
	
	#endregion
	#region Rewards
	
	[Header("Rewards")]
	[SerializeField] private GameObject m_RewardDialog;
	[SerializeField] GameObject m_PlayerExpDialog;
	[SerializeField] GameObject m_TrainingExpDialog;
	[SerializeField] GameObject m_VipRewardDialog;
	
	#endregion
	#region Sharing
	
	[Header("Sharing")]
	[SerializeField] GameObject m_MultishareDialog;
	
	#endregion
	#region Tutorial
	
	[Header("Tutorial")]
	[SerializeField] private GameObject m_TutorialStandaloneDialog;
	[SerializeField] private GameObject m_TutorialEventDialog;
	[SerializeField] private GameObject m_OnboardingEventDialog;
	[SerializeField] private GameObject m_TutorialDialog;
	[SerializeField] private GameObject m_TutorialCombatDialog;
	[SerializeField] private GameObject m_TutorialSettingsDialog;
	[SerializeField] private GameObject m_TutorialCardDialog;
	[SerializeField] private GameObject m_TutorialCollideDialog;
	
	#endregion
	#region Account
	
	[Header("Account")]
	[SerializeField] private GameObject m_LoginDialog;
	[SerializeField] private GameObject m_FriendDialog;
	[SerializeField] private GameObject m_AccountMergeDialog;
	[SerializeField] private GameObject m_ChallengeDialog;
	
	#endregion
	
	#region Private variables
	
	private List<Dialog> m_Dialogs;
	private Dialog m_Current;
	
	private RectTransform m_Parent;
	private Canvas m_Canvas;
	
	private static readonly List<Type> UncloseableTypes = new List<Type>
	{
		typeof(RewardDialog),
		typeof(ExpDialog)
	};
	
	#endregion
	#region Properties
	
	public int DialogCount { get { return m_Dialogs.Count + (HasDialog ? 1 : 0); } }
	public bool HasDialog { get { return m_Current != null; } }
	public Dialog ActiveDialog { get { return m_Current; } }
	
	#endregion
	
	#region Unity lifecycle
	
	private void Awake()
	{
		m_Dialogs = new List<Dialog>();
		m_Parent = transform.ToRect();
		
		// make sure to scale dialogger
		m_Canvas = m_Parent.GetComponent<Canvas>();
		m_Canvas.worldCamera = CameraMan.Instance.HudCam;
		Game.Instance.ScaleCanvas(m_Canvas);
		
		//force update canvases to process size change
		Canvas.ForceUpdateCanvases();
	}
	
	/// <summary>
	/// Touching Instance makes the dialogger; Awake sets up its canvas.
	/// </summary>
	public void Initialise() { }
	
	#endregion
	#region Standard dialogs
	
	public Dialog Info()
	{
		return SpawnDialog<Dialog>(m_InfoDialog);
	}
	
	public Dialog Locked()
	{
		var dialog = Info();
		
		dialog.SetTitle("locked");
		
		return dialog;
	}
	
	public DialogConfirm Confirm()
	{
		return SpawnDialog<DialogConfirm>(m_ConfirmDialog);
	}
	
	public DialogConfirm RateApp()
	{
		var dialog = SpawnDialog<DialogConfirm>(m_RateAppDialog);
		dialog.SetBtnSecondaryText("review-secondary");
		dialog.SetBtnPrimaryText("review-primary");
		return dialog;
	}
	
	public Dialog InfoSpinner()
	{
		return SpawnDialog<Dialog>(m_WaitingDialog);
	}
	
	#endregion
	#region Loading
	
	public LoadingDialog Loading(bool fadeLoading, Action callback)
	{
		var dialog = SpawnDialog<LoadingDialog>(m_LoadingDialog);
		
		dialog.Show(fadeLoading, callback);
		
		return dialog;
	}
	
	public TrainingLoadingDialog TrainingLoading(Action callback)
	{
		var dialog = SpawnDialog<TrainingLoadingDialog>(m_TrainingLoadingDialog);
		
		dialog.Show(true,callback);
		
		return dialog;
	}

	#endregion
	#region Specific Use Dialogs
	
	public ShareDialog Multishare()
	{
		return SpawnDialog<ShareDialog>(m_MultishareDialog);
	}
	
	public CurrencyDialog Currency()
	{
		return SpawnDialog<CurrencyDialog>(m_CurrencyDialog);
	}
	
	public SettingsDialog Settings()
	{
		return SpawnDialog<SettingsDialog>(m_SettingsDialog);
	}
	
	public PauseDialog Pause()
	{
		return SpawnDialog<PauseDialog>(m_PauseDialog);
	}
	
	public CreditsDialog Credits()
	{
		return SpawnDialog<CreditsDialog>(m_CreditsDialog);
	}
	
	public HelpDialog Help()
	{
		return SpawnDialog<HelpDialog>(m_HelpDialog);
	}
	
	public QuestDialog Quest()
	{
		return SpawnDialog<QuestDialog>(m_QuestDialog);
	}
	
	public SponsorDialog Sponsors()
	{
		return SpawnDialog<SponsorDialog>(m_SponsorDialog);
	}
	
	public StoryFightDialog StoryFight()
	{
		return SpawnDialog<StoryFightDialog>(m_StoryFight);
	}
	
	public SessionOverviewDialog SessionOverview()
	{
		return SpawnDialog<SessionOverviewDialog>(m_SessionOverview);
	}
	
	public MatchHistoryDialog MatchHistory()
	{
		return SpawnDialog<MatchHistoryDialog>(m_MatchHistoryDialog);
	}
	
	public SalePackDialog SalePackDialog()
	{
		return SpawnDialog<SalePackDialog>(m_SalePackDialog);
	}
	
	public MagazineDialog Magazine()
	{
		return SpawnDialog<MagazineDialog>(m_MagazineDialog);
	}
	
	public SkillLevelDialog SkillLevel()
	{
		return SpawnDialog<SkillLevelDialog>(m_SkillLevelDialog);
	}
	
	#endregion
	#region Story
	
	public NarrativeDialog Narrative()
	{
		return SpawnDialog<NarrativeDialog>(m_NarrativeDialog);
	}
	
	public GatekeeperDialog LockedGatekeeper()
	{
		return SpawnDialog<GatekeeperDialog>(m_GatekeeperDialog);
	}
	
	public GateOverviewDialog GateOverview()
	{
		return SpawnDialog<GateOverviewDialog>(m_GateOverviewDialog);
	}
	
	public GateRewardDialog GateReward()
	{
		return SpawnDialog<GateRewardDialog>(m_GateRewardDialog);
	}
	
	#endregion
	#region Rankings
	
	public RankingLeagueDialog RankingLeague()
	{
		return SpawnDialog<RankingLeagueDialog>(m_RankingLeagueDialog);
	}
	
	public RankingProvingDialog RankingProving()
	{
		return SpawnDialog<RankingProvingDialog>(m_RankingProvingDialog);
	}
	
	public RankingPointsDialog RankingPoints()
	{
		return SpawnDialog<RankingPointsDialog>(m_RankingPointsDialog);
	}
	
	#endregion
	#region Rewards
	
	public RewardDialog Reward()
	{
		return SpawnDialog<RewardDialog>(m_RewardDialog);
	}
	
	public PlayerExpDialog PlayerExp()
	{
		return SpawnDialog<PlayerExpDialog>(m_PlayerExpDialog);
	}
	
	public TrainingExpDialog TrainingExp()
	{
		return SpawnDialog<TrainingExpDialog>(m_TrainingExpDialog);
	}
	
	public RewardDialog VipReward()
	{
		return SpawnDialog<RewardDialog>(m_VipRewardDialog);
	}
	
	#endregion
	#region Tutorial
	
	public TutorialStandaloneDialog TutorialStandalone(TutorialArea area)
	{
		if(!GameState.User.Tutorial.IsStandaloneComplete(area))
		{
			var dialog = SpawnDialog<TutorialStandaloneDialog>(m_TutorialStandaloneDialog);
			
			dialog.Initialise(GameState.User.Tutorial.GetCurrentStandalone(area), null);
			
			return dialog;
		}
		
		return null;
	}
	
	public TutorialEventDialog TutorialEvent(Action loaded = null, Action closing = null, Tutorial tutorial = null, bool closeOnPress = false)
	{
		var dialog = SpawnDialog<TutorialEventDialog>(m_TutorialEventDialog);
		
		tutorial = tutorial ?? Data.Instance.Tutorial.Events[GameState.User.Tutorial.EventIndex];
		
		dialog.Loaded += loaded;
		dialog.Closing += closing;
		dialog.SetCloseOnPress(closeOnPress);
		
		dialog.Initialise(tutorial);
		
		return dialog;
	}
	
	public TutorialStandaloneDialog OnboardingEvent(TutorialArea area)
	{
		var tutorialState = GameState.User.Tutorial.GetOnboardingState(area);
		
		if(tutorialState.IsComplete)
		{
			var onboardingId = GameState.User.Tutorial.GetCurrentOnboardingId(area);
			
			if(onboardingId != null)
			{
				var dialog = SpawnDialog<OnboardingEventDialog>(m_OnboardingEventDialog);
				var onboarding = Data.Instance.Tutorial.FindOnboarding(onboardingId);
				
				dialog.Initialise(onboarding, null);
				
				return dialog;
			}
		}
		
		return null;
	}
	
	public TutorialDialog Tutorial(bool isCombat)
	{
		return SpawnDialog<TutorialDialog>(isCombat ? m_TutorialCombatDialog : m_TutorialDialog);
	}
	
	public OptionsDialog TutorialSettings()
	{
		return SpawnDialog<OptionsDialog>(m_TutorialSettingsDialog);
	}
	
	public TutorialCardDialog TutorialCard()
	{
		return SpawnDialog<TutorialCardDialog>(m_TutorialCardDialog);
	}
	
	public TutorialCollideDialog TutorialCollide()
	{
		return SpawnDialog<TutorialCollideDialog>(m_TutorialCollideDialog);
	}
	
	#endregion
	#region Messages
	
	public MessageDialog Message()
	{
		return SpawnDialog<MessageDialog>(m_MessageDialog);
	}
	
	#endregion
	#region Account
	
	public LoginDialog Login(Action onLoggedIn)
	{
		var dialog = SpawnDialog<LoginDialog>(m_LoginDialog);
		
		dialog.OnLoggedIn = onLoggedIn;
		
		return dialog;
	}
	
	public DialogFriend Friend()
	{
		return SpawnDialog<DialogFriend>(m_FriendDialog);
	}
	
	public AccountMergeDialog AccountMerge()
	{
		return SpawnDialog<AccountMergeDialog>(m_AccountMergeDialog);
	}
	
	public ChallengeDialog ChallengeDialog()
	{
		return SpawnDialog<ChallengeDialog>(m_ChallengeDialog);
	}
	
	#endregion
	#region Not enough funds
	
	public Dialog NotEnoughFunds(EquippableVariant variant, OpenCurrencyHandler onBuyMore)
	{
		return NotEnoughFunds(variant.Product.Name, variant.Variation.Cost.Type, onBuyMore);
	}
	
	public Dialog NotEnoughFunds(FighterNickname nickname, OpenCurrencyHandler onBuyMore)
	{
		return NotEnoughFunds(nickname.Name, nickname.Cost.Type, onBuyMore);
	}
	
#if TWINS // from another version: the built Tournament has no Cost
	public Dialog NotEnoughFunds(Tournament tournament, OpenCurrencyHandler onBuyMore)
	{
		return NotEnoughFunds(tournament.Name, tournament.Cost.Type, onBuyMore);
	}
#endif
	
	public Dialog NotEnoughFunds(TrainingSession session, OpenCurrencyHandler onBuyMore)
	{
		return NotEnoughFunds(session.Name, session.Cost.Type, onBuyMore);
	}
	
	public Dialog NotEnoughFunds(EquippableVariant variant, TopBar topBar)
	{
		return NotEnoughFunds(variant, t => topBar.ShowCurrencyDialog(t));
	}
	
	public Dialog NotEnoughFunds(Product product, TopBar topBar)
	{
		return NotEnoughFunds(product.Name, product.Cost.Type, topBar);
	}
	
	public Dialog NotEnoughFunds(TrainingSession session, TopBar topBar)
	{
		return NotEnoughFunds(session, t => topBar.ShowCurrencyDialog(t));
	}
	
	/// <summary>
	/// Buying more opens the top bar's currency dialog.
	/// </summary>
	public Dialog NotEnoughFunds(string name, CurrencyType type, TopBar topBar)
	{
		return NotEnoughFunds(name, type, t => topBar.ShowCurrencyDialog(t));
	}
	
	public Dialog NotEnoughFunds(string name, CurrencyType type, OpenCurrencyHandler onBuyMore)
	{
		var confirm = Confirm();
		
		confirm.BtnPrimary += () =>
		{
			confirm.Closed += () => onBuyMore(type);
			confirm.Close();
		};
		
		var currency = type.ToLocalisedString();
		
		confirm.SetText("poor", currency, name);
		confirm.SetTitle("poor");
		
		return confirm;
	}
	
	#endregion
	#region Closeable
	
	public bool HasCloseableDialog()
	{
		return m_Current != null && !UncloseableTypes.Contains(m_Current.GetType());
	}
	
	public void CloseDialog(Action callback = null)
	{
		if(m_Current != null)
		{
			m_Current.Closed += callback;
			m_Current.Close();
		}
		else
		{
			callback.AttemptInvoke();
		}
	}
	
	#endregion
	#region Destroy
	
	public void DestroyDialog(Dialog dialog = null)
	{
		if(dialog == null)
		{
			dialog = m_Current;
		}
		
		var isCurrent = m_Current == dialog;
		
		if(dialog != null)
		{
			m_Dialogs.Remove(dialog);
			dialog.Destroy();
			dialog = null;
		}
		
		if(isCurrent)
		{
			//clear tag of dialogger as button manager not destroyed
			ButtonManager.Instance.ClearCurrentTag();
			
			m_Current = null;
			
			ShowNextDialog();
		}
	}
	
	/// <summary>
	/// Destroys every dialog, the waiting ones and the one showing.
	/// </summary>
	public void PurgeDialogs()
	{
		m_Dialogs.ForEach(d => d.Destroy());
		m_Dialogs.Clear();
		
		DestroyDialog();
	}
	
	#endregion
	#region New
	
	/// <summary>
	/// Clones the prefab under this canvas as the showing dialog; an AutoPlay dialog enters at
	/// once, the others show themselves.
	/// </summary>
	private T SpawnDialog<T>(GameObject prefab) where T : Dialog
	{
		var dialog = prefab.Clone<T>(m_Parent);
		
		ShowNewDialog(dialog);
		
		// An AutoPlay dialog starts to enter at once; it opens when the enter ends, on a later
		// frame, so the spawner's own set-up and handlers are in place by then.
		if(dialog.AutoPlay)
		{
			dialog.Show(TransitionDirection.Forward);
		}
		
		return dialog;
	}
	
	private void ShowNewDialog(Dialog dialog)
	{
		if(m_Current != null)
		{
			m_Current.ClearTagRecursively();
			m_Dialogs.Add(m_Current);
		}
		
		ButtonManager.Instance.SetCurrentTag("Dialog");
		
		dialog.SetTagRecursively("Dialog");
		
		m_Dialogs.Remove(dialog);
		m_Current = dialog;
	}
	
	private void ShowNextDialog()
	{
		if(m_Current == null && m_Dialogs.Count > 0)
		{
			ShowNewDialog(m_Dialogs.Last());
		}
	}
	
	#endregion
}
