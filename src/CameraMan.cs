/*
 * Owns the scene and HUD cameras as a singleton. Initialise builds both from prefabs, parents them
 * under this object, and caches the camera, CageCam and ObjectDisabler found on the scene camera.
 * PlayPath then hands the scene camera to a named or given spline path. Initialise must run before
 * the toggles or PlayPath, since those use the cached references.
 */
using System;
using UnityEngine;

public class CameraMan : MonoSingleton<CameraMan>
{
    #region MEMBERS

    /// <summary>
    /// Holds the name of the most recent non-null path played, set just before that path begins.
    /// </summary>
    public string m_LastPath;

    public ObjectDisabler Disabler { get; private set; }

    //The main camera controller
    public SceneCam SceneCam { get; private set; }

    public CageCam CageCam { get; private set; }

    public Camera MainCam { get; private set; }

    public Camera HudCam { get; private set; }

    #endregion MEMBERS

    #region INIT

    public void Initialise()
    {
        SceneCam = PrefabFactory.SceneCam();
        HudCam = PrefabFactory.HudCam();

        // Parent under this object
        SceneCam.transform.SetParent(transform, false);
        HudCam.transform.SetParent(transform, false);

        MainCam = SceneCam.GetComponentInChildren<Camera>();
        CageCam = SceneCam.GetComponent<CageCam>();
        Disabler = SceneCam.GetComponent<ObjectDisabler>();

        // The cage camera starts disabled, and ToggleCageCam turns the gyro off whatever value it
        // is given.
        ToggleCageCam(false);
    }

    public void ToggleCageCam(bool toggle)
    {
        CageCam.Toggle(toggle);
        SceneCam.ToggleGyro(false);
    }

    #endregion INIT

    #region MAIN

    public void ToggleDisabler(bool toggle)
    {
        if (Disabler != null)
        {
            Disabler.enabled = toggle;
        }
    }

    public void PlayPath(string pathName, float start = 0, float end = 1, Action callback = null)
    {
        SplinePath path = SceneManager.Instance.Environment.Paths[pathName];

        // A null lookup is logged here, and the null still reaches the overload, which logs again
        // and invokes the callback.
        if (path == null)
        {
            Debug.LogError("Could not find path: " + pathName);
        }

        PlayPath(path, start, end, callback);
    }

    public void PlayPath(SplinePath path, float start = 0, float end = 1, Action callback = null)
    {
        // The disabler is switched off and the field of view set to 60 for every path run, even
        // when the path turns out to be null.
        ToggleDisabler(false);

        SceneCam.ChangeFoV(60);

        if (path != null)
        {
            m_LastPath = path.name;
            path.Begin<SceneCam>(SceneCam, start, end, callback);
        }
        else
        {
            Debug.LogError("Path was null");
            callback.AttemptInvoke();
        }
    }

    #endregion MAIN
}
