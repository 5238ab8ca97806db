/*
 * Sets up the app at start-up as a singleton: it keeps the screen awake, builds an input event
 * system under itself, and leaves Bugsnag breadcrumbs on start, pause and quit. It also measures
 * the screen against a 1280x720, 16:9 reference. That measurement chooses how canvases scale and
 * maps mouse positions into reference units.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Global game.
/// </summary>
public class Game : MonoSingleton<Game> {
    public const int TargetHeight = 720;
    public const int TargetWidth = 1280;
    public const double TargetAspect = 16.0/9.0;

    public bool BatterySaving { get; private set; }

    public double Aspect { get; private set; }
    public double Scale { get; private set; }
    public double Height { get; private set; }
    public double Width { get; private set; }

    /// <summary>
    /// The time all game timers are measured against.
    /// </summary>
    public static DateTime Time { get { return DateTime.Now; } }

    public static string Version { get { return Application.version; } }
    public static int VersionInt { get { return Version.GetVersionInt(); } }

    /// <summary>
    /// The app version the server last reported; null and 0 until it has.
    /// </summary>
    public static string ServerVersion { get; set; }
    public static int ServerVersionInt { get; set; }

    /// <summary>
    /// When the server's day next resets; year 1 (MinValue) until the server has said.
    /// </summary>
    public static DateTime ServerReset { get; set; }

    GameObject m_EventSystem;

    void OnApplicationQuit() {
        Bugsnag.LeaveBreadcrumb("Application Quit");
    }
    void OnApplicationPause() {
        Bugsnag.LeaveBreadcrumb("Application Paused");
    }

    void Start() {
        Bugsnag.LeaveBreadcrumb("Application Start");
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GameObject eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<StandaloneInputModule>();
        eventSystem.AddComponent<TouchInputModule>();
        // Parenting with worldPositionStays false keeps the local transform values.
        // ToggleEventSystem uses the m_EventSystem set here, so it cannot run before Start.
        eventSystem.transform.SetParent(transform, false);
        m_EventSystem = eventSystem;
    }

    void Update() {
        // Scale is 0 until it is first measured, so the screen is read on the first frame only and
        // not again after a resize.
        if(Scale == 0) {
            ComputeDeviceScale();
        }
    }

    public static void Quit() {
        Application.Quit();
    }

    public void ToggleEventSystem(bool state)
    {
        m_EventSystem.SetActive(state);
    }

    public void ToggleBatteryMode(bool state)
    {
        BatterySaving = state;
    }

    public void ComputeDeviceScale() {
        Height = (double)Screen.height;
        Width = (double)Screen.width;
        Aspect = Width / Height;
        // This is the ratio of reference height to real height: a screen 1440 pixels high gives
        // 0.5, and one 360 pixels high gives 2.
        Scale = TargetHeight / Height;
    }

    public void ScaleCanvas(Canvas canvas) {
        var scaler = canvas.GetComponent<CanvasScaler>();

        // Screens wider than 16:9 expand and others shrink. Before ComputeDeviceScale has run,
        // Aspect is 0, so Shrink is chosen.
        if(Aspect > TargetAspect) {
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
        } else {
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Shrink;
        }
    }

    public Vector3 GetInputPosition() {
        // Converts a mouse position in screen pixels into reference-height units using Scale.
        return Input.mousePosition * (float)Scale;
    }
}
