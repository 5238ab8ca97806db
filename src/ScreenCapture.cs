/*
 * Saves screenshots into a screenshots folder under persistentDataPath, using one auto slot and up
 * to three numbered slots, and loads existing ones back as sprites. A save fills the first empty
 * numbered slot; once all three exist, it overwrites the first file in SortByWriteTime order. A
 * capture that throws IOException sets HasBeenFailure, which stays set until ResetFailure is
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class ScreenCapture
{
	const string FolderPath = "screenshots/";
	const string AutoFilename = "auto";
	const int MaxScreenshots = 3;
	
	MonoBehaviour m_Host;

	public ScreenCapture(MonoBehaviour host)
	{
		m_Host = host;
	}

	public bool HasBeenFailure { get; private set; }

	public void LoadSavedAndAuto(Action<List<Screenshot>> callback)
	{
		var screenshotNames = new List<string>{AutoFilename};
		for (int i = 0; i < MaxScreenshots; i++)
		{
			screenshotNames.Add(SavedFilename(i));
		}
		
		var screenshots = screenshotNames.Extract(p => new Screenshot(LoadFilePath(p)));
		screenshots.RemoveAll(s => !s.Exists);		
		screenshots.Sort(Comparisons.SortByWriteTime);
		screenshots.Reverse();
		
		// The task is sized to the number of existing screenshots, and each image load increments
		// it; failed loads also call back.
		var task = new Task(screenshots.Count, () => {
			callback.AttemptInvoke(screenshots);
		});
		
		screenshots.ForEach(s => s.LoadImage(m_Host, task.Increment));
	}
	
	public void CaptureSaved(Action callback)
	{ 
		CaptureScreenshot(GetNextSavedName(), callback); 
	}
	
	public void CaptureAuto(Action callback)
	{ 
		CaptureScreenshot(AutoFilename, callback); 
	}

	public void ResetFailure() { HasBeenFailure = false; }

	void CaptureScreenshot(string filename, Action callback)
	{
		MonoSingleton<ButtonManager>.Instance.KillRipples();

		try
		{
			Debug.Log("Capture screenshot at: " + SaveFilePath(filename) + "\n");
			Utilities.CreateFolder(LoadFilePath(filename));
			// The capture call gets the relative path, while folder creation and later reads use
			// the path prefixed with persistentDataPath.
			Application.CaptureScreenshot(SaveFilePath(filename));	
			
			/// Delay to give screenshot time to be captured
			m_Host.WaitFor(1.5f, callback);	
		}
		catch (IOException e)
		{
			Debug.LogException(e);
			HasBeenFailure = true;
			callback.AttemptInvoke();
		}
	}

	string GetNextSavedName()
	{
		var screenshots = new List<Screenshot>();
		
		for (int i = 0; i < MaxScreenshots; ++i)
		{
			var filename = SavedFilename(i);
			var path = LoadFilePath(filename);
			var screenshot = new Screenshot(path);
			
			if (screenshot.Exists) screenshots.Add(screenshot);
			else return filename;
		}
		
		screenshots.Sort(Comparisons.SortByWriteTime);
		// Reached only when all three slots exist; the file at index 0 after sorting is the one
		// that gets overwritten.
		return screenshots[0].Filename;
	}

	static string SavedFilename(int index) { return "screenshot" + index; }

	static string LoadFilePath(string filename)
	{
		return Application.persistentDataPath + "/" + SaveFilePath(filename);
	}

	static string SaveFilePath(string filename) { return FolderPath + filename + ".png"; }
}
