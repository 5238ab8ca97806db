// Stand-in for the Bugsnag crash-report component (Bugsnag, the object StartHud moves under the
// singleton parent). There is no report service here: tabs and breadcrumbs go nowhere.
using UnityEngine;

public class Bugsnag : MonoBehaviour
{
    public enum LogSeverity
    {
        Log,
        Warning,
        Assert,
        Error,
        Exception
    }

    public LogSeverity NotifyLevel { get; set; }
    public bool AutoNotify { get; set; }

    public static void AddToTab(string tabName, string attributeName, string attributeValue)
    {
    }

    public static void LeaveBreadcrumb(string crumb)
    {
    }
}
