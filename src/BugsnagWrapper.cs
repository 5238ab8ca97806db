/*
 * Sets up the Bugsnag error reporter once and tags its reports with session details. Initialise
 * creates a GameObject named "Bugsnag" with the component, set to notify at Error level with
 * auto-notify on. The setters each write one key under the "Session" tab.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public static class BugsnagWrapper
{
    private const Bugsnag.LogSeverity NotifyLevel = Bugsnag.LogSeverity.Error;
    private const string ApiKey = "YOUR_BUGSNAG_API_KEY";
    private const bool AutoNotify = true;
    
    public static void Initialise()
    {
        // The lookup by name stops repeated calls from adding a second reporter.
        if(GameObject.Find("Bugsnag") == null)
        {
            GameObject go = new GameObject("Bugsnag");
            Bugsnag bugSnag = go.AddComponent<Bugsnag>();
            bugSnag.NotifyLevel = NotifyLevel;
            bugSnag.AutoNotify = AutoNotify;
        }
    }

    public static void SetUserId(string id)
    {
        Bugsnag.AddToTab("Session", "Id", id);
    }

    public static void SetLastSession(string id)
    {
        Bugsnag.AddToTab("Session", "Training", id);
    }

    public static void SetLastStory(string id)
    {
        Bugsnag.AddToTab("Session", "Story", id);
    }

    public static void SetTutorial(TutorialStage persistence)
    {
        Bugsnag.AddToTab("Session", "Tutorial", persistence.ToString());
    }
}
