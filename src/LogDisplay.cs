/*
 * Subscribes HandleLog to Unity's log-message event while the component is enabled and removes it
 * on disable; Test writes a warning to the log.
 */
using UnityEngine;

public class LogDisplay : MonoBehaviour {
    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
    }

    public LogDisplay()
    {
    }

    public void Test()
    {
        Debug.LogWarning("Test Button Pressed");
    }
}
