/*
 * Boots the game. Start plays the enter transition, initialises the asset database and the
 * notification and help SDKs. Once the database is ready, BeginLoading sets up localisation, data,
 * game state, billing, managers and common sounds. A two-count Task makes LeaveScreen wait for
 * both billing initialisation and the sound preloads, whichever finishes last. Leaving loads
 * "BreakoutEnvironment" and then the TitleHud screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------
// Start Hud
// ----------------------------------------------
public class StartHud : HudController
{
	// Serialized Fields
	[SerializeField]
	private LocalisationData m_Localisation;
	[SerializeField]
	private DataHolder m_Data;
	private Text m_TxtLegal;

	// Properties
	protected override bool GlutenIntolerant { get { return true; } }

	// ----------------------------------------------
	// MonoBehaviour Functions
	// ----------------------------------------------
	protected override void Awake()
	{
		// Call to base
		base.Awake();

		// Cache some bits
		m_TxtLegal = m_Transform.FindComponent<Text>("TxtLegal");
	}
	protected override void Start()
	{
		// Play play animation
		Transition(TransitionType.Enter, TransitionDirection.Forward, null);

		// Load assets
		Assets.InitialiseDatabase(delegate
		{
			// Loading starts only after the asset database has finished initialising.
			StartCoroutine(BeginLoading());
		});

		// Initialise helpshift
		OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);
		Helpshift.HelpshiftSdk sdk = Helpshift.HelpshiftSdk.getInstance();
		sdk.install();

		// Initialise OneSignal
		OneSignal.Init("ONESIGNAL_APP_ID", "GOOGLE_PROJECT_NUMBER", HandleNotification);
	}
	/// <summary>
	/// Steps run in this order with one frame between groups; Data is set up before GameState.
	/// LeaveScreen fires only after both billing and LoadCommonAssets have called task.Increment.
	/// </summary>
	private IEnumerator BeginLoading()
	{
		// Create the task
		Task task = new Task(2, LeaveScreen);

		// Initialise device
		MonoSingleton<Game>.Instance.ComputeDeviceScale();

		// Initialise localiser in case it isn't, then update text
		if (Singleton<Localiser>.IsAlive == false)
		{
			// Initialise to English
			Singleton<Localiser>.Instance.Initialise(LanguageType.English, m_Localisation);
		}
		// Localiser is initialised just above if it was not alive, so the legal text can be
		// localised here.
		m_TxtLegal.LocaliseText("legal-text");
		
		// Iter code to clear any recursive calls to LoadLevel
		yield return null;

		// Initialise data
		Singleton<Data>.Instance.Initialise(m_Data);

		// Iter code to clear any recursive calls to LoadLevel
		yield return null;

		// Initialise game state
		Singleton<GameState>.Instance.Initialise();
		// Counts this launch as a play session once game state exists.
		GameState.User.FirstTime.PlaySessions++;

		// Iter code to clear any recursive calls to LoadLevel
		yield return null;

		// Initialise Marketplace
		Singleton<Billing>.Instance.Initialise(task.Increment);

		// Iter code to clear any recursive calls to LoadLevel
		yield return null;

		// Initialise manager
		MonoSingleton<SceneManager>.Instance.Initialise();
		MonoSingleton<CameraMan>.Instance.Initialise();
	
		// Iter code to clear any recursive calls to LoadLevel
		yield return null;

		// Preload audio
		LoadCommonAssets(task.Increment);
	}
	
	/// <summary>
	/// Two preloads feed an inner task, which makes one increment on the caller's task after both
	/// finish.
	/// </summary>
	private void LoadCommonAssets(System.Action callback)
	{
		// Create the task
		Task task = new Task(2, callback);

		// Load both button sounds
		PrefabSingleton<SFXManager>.Instance.PreloadClip(ButtonSfx.Primary, task.Increment);
		PrefabSingleton<SFXManager>.Instance.PreloadClip(ButtonSfx.Secondary, task.Increment);
	}

	// ----------------------------------------------
	// HudController Functions
	// ----------------------------------------------
	protected override void LeaveScreen()
	{
		// Go to the breakout environment, then the title screen
		ToEnvironment("BreakoutEnvironment", TransitionDirection.None, delegate
		{
			// Hud's help
			PrefabSingleton<Dialogger>.Instance.DestroyDialog();
			// Any open dialog is destroyed before the switch to the title screen.
			ToScreen<TitleHud>();
		});
	}
	/// <summary>
	/// Overridden with an empty body, so this screen does no server message handling.
	/// </summary>
	protected override void HandleServerMessage()
	{}

	// ----------------------------------------------
	// Static Functions
	// ----------------------------------------------
	private static void HandleNotification(string message, System.Collections.Generic.Dictionary<string, object> additionalData, bool isActive)
	{
		Debug.Log("Message from Jordan: " + message);
	}
}
