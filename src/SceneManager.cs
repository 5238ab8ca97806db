/*
 * Coordinates environment and screen scene loads, camera path moves and the current environment
 * and HUD controllers. Awake builds the GUI root, the camera path controller and one loader for
 * each kind, and subscribes the completion handlers. A screen load starts the loader, runs a
 * camera transition whose callback calls CameraDone, and still needs AllowScreenChange before the
 * scene activates. An environment load marks the camera as done at once, so only
 * AllowEnvironmentChange holds it back. When a load completes, the handlers find the new
 * controller in the loaded scene and replace the old one.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Utility;
using UnityEngine;

public class SceneManager : MonoSingleton<SceneManager>
{
    public EnvironmentController Environment { get; private set; }
    public HudController Hud { get; private set; }
    public string PreviousHud { get; private set; }

    public bool CloseDialogOnLoad { get; set; }
    public bool DisableMenOnLoad { get; set; }

    // Override for when current page has only animated navigation buttons in top bar. e.g. Current : HomeScreen  - Destination : GymScreen - `Animate` = false,
    private List<TopBarAnimation> m_TopBarAnimation;


    private CameraPathController m_Camera;
    private SceneLoader m_EnvironmentLoader;
    private SceneLoader m_ScreenLoader;
    //----------------------------------

    private Transform m_Gui;
    //-----------------------------------

	//-------------------------
    public event Action LoadingScreen = () => { };
    //-------------------------

    private void Awake() 
    {
		// A low priority gives background loading less time each frame.
		Application.backgroundLoadingPriority = ThreadPriority.Low;
        CloseDialogOnLoad = true;
        m_Gui = UnityFactory.CreateChild<PersistentObject>(null, "Gui").transform;
        m_Camera = new CameraPathController();

        m_EnvironmentLoader = new EnvironmentLoader(this);
        m_EnvironmentLoader.Complete += OnEnvironmentComplete;
        // Kept as a ScreenLoader here to subscribe SwitchScreen, which the SceneLoader field type
        // lacks.
        ScreenLoader screenLoader = new ScreenLoader(this);
        screenLoader.SwitchScreen += OnSwitchScreen;
        screenLoader.Complete += OnScreenComplete;
        m_ScreenLoader = screenLoader;
        m_TopBarAnimation = TopBarAnimation.GetMap();
    }

    /// <summary>
    /// Setup the default screen on scene loaded.
    /// </summary>
    public void Initialise()
    {
        // Passes no callback, and picks up the HudController already present in the scene.
        OnScreenComplete();
    }

    public bool ShouldAnimateTopBar(HudController current)
    {
        return ShouldAnimateTopBar(current, PreviousHud);
    }

    public bool ShouldAnimateTopBar(HudController current, string destination)
    {
        var target = current.GetType().Name;
        // True when any entry of the map matches the current HUD's type name and the destination.
        return m_TopBarAnimation.Exists(t => t.Matches(target, destination));
    }

    public SplinePath GetPathTo(string location)
    {
        return m_Camera.GetPathTo(location);
    }

    public void SetLastPath<T>() where T : HudController
    {
        // The HUD type's name is the location, so a controller class named HomeScreen stores
        // "HomeScreen".
        SetLastPath(typeof(T).Name);
    }

    /// <summary>
    /// Set the last used camera path.
    /// </summary>
    /// <param name="lastPath">SplinePath.</param>
    public void SetLastPath(string lastPath)
    {
        m_Camera.SetLastPathUsed(lastPath);
    }

    public T GetEnvironment<T>() where T : EnvironmentController
    {
        return Environment as T;
    }
    //---------------------------------------

    /// <summary>
    /// Load an environment after using the current camera path.
    /// </summary>
    /// <param name="environment">Name of the environment to load.</param>
    public void LoadEnvironment(string environment, Action callback)
    {
        // Load returns false while a load is running, and then nothing else happens.
        if (m_EnvironmentLoader.Load(environment, callback))
        {
            m_EnvironmentLoader.CameraDone();
            LoadingScreen();
        }
    }
    //----------------------------------

    /// <summary>
    /// Load a screen after using the current camera path.
    /// </summary>
    /// <param name="screen">Name of the screen to load.</param>
    /// <param name="camera">Camera path to use.</param>
    public void LoadScreen(string screen, string camera = null)
    {
        if (m_ScreenLoader.Load(screen))
        {
            m_Camera.TransitionCamera(camera, m_ScreenLoader.CameraDone);
            // Recorded only after Load succeeded, from the HUD still on screen.
            PreviousHud = Hud.GetType().Name;
            LoadingScreen();
        }
    }

    public void PreWarmCamera(string camera)
    {
        // Passing false keeps the last-used location, so later transitions still start from where
        // they did.
        m_Camera.SnapCamera(camera, false);
    }

    public void LoadAndSnap(string screen)
    {
        // The load starts only after the HUD's exit transition finishes, and the change is allowed
        // at once, so only load progress and the camera callback hold it back.
        Hud.Transition(TransitionType.Exit, TransitionDirection.Backward, () =>
        {
            if (m_ScreenLoader.Load(screen))
            {
                m_Camera.SnapCamera(screen, true, m_ScreenLoader.CameraDone);
                LoadingScreen();
                AllowScreenChange();
            }
        });
    }

    /// <summary>
    /// Allow the change to the new environment.
    /// </summary>
    public void AllowEnvironmentChange()
    {
        MonoSingleton<CameraMan>.Instance.SceneCam.StopAllTweens();
        m_EnvironmentLoader.AllowChange();
    }

    /// <summary>
    /// Allow the change to the new screen.
    /// </summary>
    public void AllowScreenChange()
    {
        m_ScreenLoader.AllowChange();
    }
    //---------------------------------------------

    private void OnEnvironmentComplete(Action callback)
    {
        if(Environment != null)
        {
            Environment.Destroy();
        }
        // FindNew skips the previous controller by reference, so the wait ends only once a
        // different EnvironmentController is found.
        this.WaitUntil(() => FindNew<EnvironmentController>(Environment) != null, () =>
        {
            Environment = FindNew<EnvironmentController>(Environment);
            Environment.Name = m_EnvironmentLoader.Current;
            m_Camera.ResetPaths(Environment.Paths);
            Environment.Initialise(() => { 
                if (CloseDialogOnLoad)
                {
                    // Close any still open dialogs
                    PrefabSingleton<Dialogger>.Instance.CloseDialog();
                }
                // Reset after every load, so setting CloseDialogOnLoad to false skips closing
                // dialogs for one load only.
                CloseDialogOnLoad = true;
                callback.AttemptInvoke(); 
            });
        });
        
    }

    private void OnScreenComplete(Action callback = null)
    {
        if( Hud != null )
        {
            Destroy(Hud.Canvas.gameObject);
        }
        Hud = FindNew<HudController>(Hud);
        // Passing false keeps the canvas's local position, rotation and scale rather than its
        // world placement.
        Hud.Canvas.SetParent(m_Gui, false);
        this.WaitForFrame(callback);
    }

    private void OnSwitchScreen()
    {
        if(Environment != null)
        {
            Environment.OnSwitchScreen();
        }
    }

    private T FindNew<T>(T original) where T : MonoBehaviour
    {
        // Returns the first instance that is not original, or null when there is none; with more
        // than one candidate, FindObjectsOfType gives no set order, so which one is chosen is not
        // defined.
        T[] environments = FindObjectsOfType<T>();
        foreach (T environment in environments)
        {
            if(environment != original)
            {
                return environment;
            }
        }
        return null;
    }
}
