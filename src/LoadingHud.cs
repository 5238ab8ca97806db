/*
 * Shows a loading screen that waits for the Android expansion (OBB) file before moving to the
 * StartHud scene; on other platforms it moves on at once. English localisation is set up first so
 * that status messages can be localised. CheckForObb finds the expansion path and starts a
 * download when no main OBB exists. LoadLevel then polls every half second, animating trailing
 * dots, until the file appears and is loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


// ----------------------------------------------
// Loading Hud
// ----------------------------------------------
public class LoadingHud : HudController
{
	// Serialized Fields
	[SerializeField]
	private LocalisationData m_Localisation;
	private Text m_TxtMessage;

	// Private Variables
	private string m_ExpansionPath;

	// ----------------------------------------------
	// MonoBehaviour Functions
	// ----------------------------------------------
	protected override void Awake()
	{
		// Call to base
		base.Awake();

		// Cache some bits
		m_TxtMessage = m_Transform.FindComponent<Text>("TxtMessage");
	}
	protected override void Start()
	{
		// First time, we want to make sure English is loaded, before doing anything else
		Singleton<Localiser>.Instance.Initialise(LanguageType.English, m_Localisation);

		// If not on Android, just leave (otherwise the download will fail)
		if (GooglePlayDownloader.RunningOnAndroid() == false)
		{
			// Just leave
			LeaveScreen();
		}
		else
		{
			// Check obb is okay
			UnityExtensions.WaitFor(this, 0.1f, CheckForObb);
		}

		// Runs after LeaveScreen or after CheckForObb has been scheduled 0.1 seconds out, so the
		// message starts empty until the first waiting text or error.
		m_TxtMessage.text = string.Empty;
	}

	// ----------------------------------------------
	// HudController Functions
	// ----------------------------------------------
	protected override void LeaveScreen()
	{
		// The scene name comes from the StartHud class name, so the scene must be named
		// "StartHud".
		Application.LoadLevel(typeof(StartHud).Name);
	}

	// ----------------------------------------------
	// Private Functions
	// ----------------------------------------------
	public void CheckForObb()
	{
		// Grab the path
		m_ExpansionPath = GooglePlayDownloader.GetExpansionFilePath();
		// A null path means no expansion storage. The error is shown and nothing more runs, so the
		// screen stays here.
		if (m_ExpansionPath == null)
		{
			// Flag error
			m_TxtMessage.LocaliseText("loading-storage-unavailable");
		}
		else
		{
			// Check OBB file(s)
			string mainPath = GooglePlayDownloader.GetMainOBBPath(m_ExpansionPath);

			// Log it as well
			Debug.Log("ExpPath: " + m_ExpansionPath + "\nMain: " + mainPath);

			// If there is a file, just cache in
			if (mainPath != null)
			{
				// Logs the main path relative to the expansion folder by cutting off that prefix.
				Debug.Log("Obb already available, main: " + mainPath.Substring(m_ExpansionPath.Length) + "\n");
				StartCoroutine(LoadLevel());
			}
			else
			{
				// Fetch the OBB
				GooglePlayDownloader.FetchOBB();

				// Start download, monitor result
				StartCoroutine(LoadLevel());
			}
		}
	}
	protected IEnumerator LoadLevel()
	{
		int dots = 0;

		// Wait for asset(s) to be available
		string mainPath = null;
		// Polls with no time limit: until the OBB appears, the loop keeps waiting and cycling the
		// dots.
		while (mainPath == null)
		{
			// Update text
			dots = UpdateWaitingText(dots);

			// Safetay
			yield return new WaitForSeconds(0.5f);

			// Retry
			mainPath = GooglePlayDownloader.GetMainOBBPath(m_ExpansionPath);
		}

		// Generate URI
		string uri = "file://" + mainPath;

		// Fetch the www and cache!
		WWW www = WWW.LoadFromCacheOrDownload(uri, 0);

		// Wait until done
		while (www.isDone == false)
		{
			// Update text
			dots = UpdateWaitingText(dots);

			// Safetay
			yield return new WaitForSeconds(0.5f);
		}

		// Check fo errors
		if (www.error != null)
		{
			// Failed
			m_TxtMessage.LocaliseText("loading-obb-failed");
			// On failure the screen stays here showing the localised error.
			Debug.LogError("Failed to open obb at path: " + uri + " with error: \n" + www.error);
		}
		else
		{
			// Just leave
			LeaveScreen();
		}
	}
	private int UpdateWaitingText(int dots)
	{
		// Set message
		string message = Singleton<Localiser>.Instance.Localise("loading-checking-obb");
		for (int i = 0; i < dots; ++i)
		{
			message += ".";
		}
		// Cycles 0, 1, 2, 3 and back to 0. For example, a call with 3 appends three dots and
		// returns 0, so the next call shows none.
		dots = (dots+1) % 4;
		m_TxtMessage.text = message;

		// Return the number of dots
		return dots;
	}
}
