/*
 * Saves screenshots as PNG files in a screenshots folder under persistent data and loads them back
 * as sprites. There is one auto slot and three numbered saved slots; a saved capture takes the
 * first empty slot or reuses the first file after sorting by write time. Loading collects the
 * files that exist, orders them by write time reversed and loads each image asynchronously through
 * the host MonoBehaviour, passing the list back once every load has reported. An IOException
 * during capture sets a flag that stays up until ResetFailure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class ScreenCapture
    {
        private const string FolderPath = "screenshots/";
        private const string AutoFilename = "auto";

        private const int MaxScreenshots = 3;

        private readonly MonoBehaviour m_Host;

        public ScreenCapture(MonoBehaviour host)
        {
            m_Host = host;
        }

        public bool HasBeenFailure { get; private set; }

        public void LoadSavedAndAuto(Action<List<Screenshot>> callback)
        {
            var names = new List<string> {AutoFilename};
            for (int i = 0; i < MaxScreenshots; i++)
            {
                names.Add(SavedFilename(i));
            }

            // Builds paths for "auto" and screenshot0 to screenshot2, then keeps only the files
            // that exist.
            List<Screenshot> screenshots = names.Extract(p => new Screenshot(LoadFilePath(p)));
            screenshots.RemoveAll(s => !s.Exists);
            screenshots.Sort(Comparisons.SortByWriteTime);
            screenshots.Reverse();

            // The task is sized to the number of files, so the callback fires after every
            // LoadImage has reported, whether it succeeded or not.
            var task = new Task(screenshots.Count, () =>
            {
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

        public void ResetFailure()
        {
            HasBeenFailure = false;
        }

        private void CaptureScreenshot(string filename, Action callback)
        {
            // Don't want to see these in the screenshots
            PrefabSingleton<ButtonManager>.Instance.KillRipples();

            try
            {
                Debug.Log("Capture screenshot at: " + SaveFilePath(filename) + "\n");
                // CreateFolder receives the absolute path under persistentDataPath, while
                // CaptureScreenshot receives the relative one.
                Utilities.CreateFolder(LoadFilePath(filename));
                Application.CaptureScreenshot(SaveFilePath(filename));
                // The callback fires after a fixed 1.5 second wait, not on confirmation that the
                // file was written; only an IOException thrown synchronously sets HasBeenFailure.
                m_Host.WaitFor(1.5f, callback);
            }
            catch(System.IO.IOException e)
            {
                Debug.LogException(e);
                HasBeenFailure = true;
                callback.AttemptInvoke();
            }
        }

        /// <summary>
        /// Example: if screenshot0 exists and screenshot1 does not, this returns "screenshot1";
        /// when all three exist, it returns the name that sorts first.
        /// </summary>
        private string GetNextSavedName()
        {
            var screenshots = new List<Screenshot>();
            for (int i = 0; i < MaxScreenshots; i++)
            {
                string name = SavedFilename(i);
                string fullPath = LoadFilePath(name);
                var screenshot = new Screenshot(fullPath);
                if (screenshot.Exists)
                {
                    screenshots.Add(screenshot);
                }
                else
                {
                    return name; // Found a free slot
                }
            }

            screenshots.Sort(Comparisons.SortByWriteTime);

            // If all saved slots are filled, use the oldest
            return screenshots[0].Filename;
        }

        private static string SavedFilename(int index)
        {
            return "screenshot" + index;
        }

        private static string LoadFilePath(string filename)
        {
            return Application.persistentDataPath + "/" + SaveFilePath(filename);
        }

        private static string SaveFilePath(string filename)
        {
            return FolderPath + filename + ".png";
        }
    }
}
