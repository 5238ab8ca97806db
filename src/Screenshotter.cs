/*
 * Singleton front end that owns one MugshotCapture and one ScreenCapture, both hosted on this
 * component, and forwards calls to them. Mugshot completion is raised again through the static
 * MugshotReady event. OnBtnScreenshot runs the whole button flow: it disables the toggler and
 * input, captures, restores them, then shows the share dialog or queues a failure toast.
 */
using System;
using System.Collections.Generic;
using Fighters;
using UnityEngine;

public class Screenshotter : PrefabSingleton<Screenshotter>
{
	public static event Action MugshotReady = () => {};

	[SerializeField] GameObject m_DefaultMan;

	MugshotCapture m_Mugshot;
	ScreenCapture m_Screen;

	void Awake()
	{
        var canvas = GetComponentInChildren<Canvas>();
		// The canvas stays disabled until MugshotCapture enables it for a capture.
		canvas.enabled = false;		

		m_Mugshot = new MugshotCapture(this, canvas, m_DefaultMan);
		m_Mugshot.MugshotReady += OnMugshotReady;
		m_Screen = new ScreenCapture(this);
	}

	public void LoadScreenshots(Action<List<Screenshot>> callback)
	{
		m_Screen.LoadSavedAndAuto(callback);
	}

	public void CaptureSavedScreenshot(Action callback)
	{
		m_Screen.CaptureSaved(callback);
	}

	public void CaptureAutoScreenshot(Action callback)
	{
		m_Screen.CaptureAuto(callback);
	}

	/// <summary>
	/// Returns true only the first time check is called after error
	/// Should be called after every screenshot capture attempt
	/// </summary>
	public bool HasBeenFailure()
	{
		bool failed = m_Screen.HasBeenFailure;
		m_Screen.ResetFailure();
		return failed;
	}

	public void LoadMugshot(Action<Sprite> callback, FighterProfile profile = null)
	{
		// A null profile falls back to the current GameState fighter.
		m_Mugshot.Load(profile ?? GameState.Fighter, callback);
	}
	
	public void LoadMugshot(string id, Action<Sprite> callback)
	{
		m_Mugshot.AttemptLoad(id, callback);
	}

	public void CaptureMugshot(FighterProfile profile = null)
	{
		m_Mugshot.Capture(profile ?? GameState.Fighter);
	}

	public void OnBtnScreenshot(Interaction eventData, Action onClosed, Action onFailed)	{
		/// Not immediately toggling the autoToggle causes a bug
		var toggler = eventData.Button.GetComponent<ObjectToggler>();
		toggler.SetState(false);
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

		PrefabSingleton<Screenshotter>.Instance.CaptureSavedScreenshot(() => {
			// Input and the toggler are restored before the outcome is checked, so they come back
			// on both success and failure.
			MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
			toggler.SetState(true);

			if (!HasBeenFailure())
			{			
				var dialog = PrefabSingleton<Dialogger>.Instance.Multishare();
				dialog.BtnClose += () => { 
					onClosed.AttemptInvoke(); 
					dialog.Close(); 
				};
			}
			else
			{
				/// Don't send GA error for this as it's a permission issue
				AddScreenshotFailedMessage();
				onFailed.AttemptInvoke();
			}
		});
	}

	public static void AddScreenshotFailedMessage()
	{
		var message = MessageFactory.ScreenshotFailed();
		// The toast is queued on the current fighter's pending messages rather than shown
		// immediately.
		GameState.Fighter.Messages.PendingToast.Add(message);
	}

	void OnMugshotReady()
	{
		MugshotReady.Invoke();
	}
}
