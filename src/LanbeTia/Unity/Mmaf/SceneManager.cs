/*
 * Singleton that coordinates scene changes: an EnvironmentLoader swaps the whole environment level
 * and a ScreenLoader adds HUD screens, while a CameraPathController moves the camera between them.
 * Each Load call its loader accepts starts a camera move and raises LoadingScreen; the loaders'
 * events then hand back here, where the new EnvironmentController or HudController is found, the
 * old one destroyed and the HUD canvas reparented under a persistent Gui root. Initialise must run
 * once before LoadScreen, because it adopts the HUD already present and LoadScreen reads Hud.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class SceneManager : MonoSingleton<SceneManager>
	{
		public event System.Action LoadingScreen = delegate {};
		
		private List<TopBarAnimation> m_TopBarAnimation;
		private CameraPathController m_Camera;
		private SceneLoader m_EnvironmentLoader;
		private SceneLoader m_ScreenLoader;
		private Transform m_Gui;
		
		public EnvironmentController Environment { get; private set; }
		public HudController Hud { get; private set; }
		public string PreviousHud { get; private set; }
		public bool CloseDialogOnLoad { get; set; }

		private void Awake()
		{
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			
			CloseDialogOnLoad = true;
			
			m_Gui = UnityFactory.CreateChild<PersistentObject>(null, "Gui").transform;
			
			m_Camera = new CameraPathController();
			
			// Environment loader
			m_EnvironmentLoader = new EnvironmentLoader(this);
			m_EnvironmentLoader.Complete += OnEnvironmentComplete;
			
			// Screen loader
			var screenLoader = new ScreenLoader(this);
			screenLoader.SwitchScreen += OnSwitchScreen;
			screenLoader.Complete += OnScreenComplete;
			m_ScreenLoader = screenLoader;
			
			// Animation listing
			m_TopBarAnimation = TopBarAnimation.GetMap();
		}
		
		public void Initialise()
		{
			// With Hud still null, FindNew returns the first HudController in the scene.
			OnScreenComplete();
		}
		
		public bool ShouldAnimateTopBar(HudController current)
		{
			return ShouldAnimateTopBar(current, PreviousHud);
		}
		
		public bool ShouldAnimateTopBar(HudController current, string destination)
		{
			var target = current.GetType().Name;
			return m_TopBarAnimation.Exists(t => t.Matches(target, destination));
		}
		
		public SplinePath GetPathTo(string location)
		{
			return m_Camera.GetPathTo(location);
		}
		
		public void SetLastPath<T>() where T : HudController
		{
			SetLastPath(typeof(T).Name);
		}
		
		public void SetLastPath(string lastPath)
		{
			m_Camera.SetLastPathUsed(lastPath);
		}
		
		public T GetEnvironment<T>() where T : EnvironmentController
		{
			return Environment as T;
		}
		
		public void LoadEnvironment(string environment, Action callback)
		{
			if(m_EnvironmentLoader.Load(environment, callback))
			{
				m_EnvironmentLoader.CameraDone();
				LoadingScreen();
			}
		}
		
		public void LoadScreen(string screen, string camera = null)
		{
			if(m_ScreenLoader.Load(screen))
			{
				m_Camera.TransitionCamera (camera, m_ScreenLoader.CameraDone);
				// Recorded from the outgoing HUD before OnScreenComplete replaces Hud, so
				// ShouldAnimateTopBar(current) compares against the screen being left.
				PreviousHud = Hud.GetType().Name;
				LoadingScreen();
			}
		}
		
		public void PreWarmCamera(string camera)
		{
			m_Camera.PreWarmCamera(camera);
		}
		
		public void LoadAndSnap(string screen)
		{
			Hud.Transition(TransitionType.Exit, TransitionDirection.Backward, () =>
			{
				if(m_ScreenLoader.Load(screen))
				{
					m_Camera.SnapCamera(screen);
					m_ScreenLoader.CameraDone();
					LoadingScreen();
					// Unlike LoadScreen, this calls AllowScreenChange itself, so the caller does
					// not.
					AllowScreenChange();
				}
			});
		}
		
		public void AllowEnvironmentChange()
		{
			MonoSingleton<CameraMan>.Instance.SceneCam.StopAllTweens();
			m_EnvironmentLoader.AllowChange();
		}
		
		public void AllowScreenChange()
		{
			m_ScreenLoader.AllowChange();
		}
		
		private void OnEnvironmentComplete(Action callback)
		{
			if(Environment != null) Environment.Destroy();
			
			// FindNew excludes the old controller, so this waits until a different
			// EnvironmentController exists in the scene.
			this.WaitUntil(() => FindNew(Environment) != null, () =>
			{
				Environment = FindNew(Environment);
				Environment.ResetCameraController(m_Camera);
				Environment.Initialise(() =>
				{
					if(CloseDialogOnLoad) {
						Dialogger.Instance.CloseDialog();
					}
					// Reset after every load, so setting CloseDialogOnLoad to false keeps a dialog
					// open for one environment load only.
					CloseDialogOnLoad = true;
					callback.AttemptInvoke();
				});
			});
		}
		
		private void OnScreenComplete(Action callback = null)
		{
			if(Hud != null)
			{
				// Destroys the old HUD's whole canvas; Unity defers this to the end of the frame,
				// so FindNew skips the old Hud by reference.
				Destroy(Hud.GetComponentInParent<Canvas>().gameObject);
			}
			
			Hud = FindNew(Hud);
			Hud.GetComponentInParent<Canvas>().transform.SetParent(m_Gui, false);
			
			this.WaitForFrame(callback);
		}
		
		private void OnSwitchScreen()
		{
			if(Environment != null)
			{
				// Raised before the new screen activates, so Hud here is still the outgoing HUD.
				Environment.OnScreenSwitched(Hud.GetType().Name, m_ScreenLoader.Current);
			}
		}
		
		private T FindNew<T>(T original) where T : MonoBehaviour
		{
			var list = FindObjectsOfType<T>();
			foreach(var p in list)
			{
				if(p != original)
				{
					return p;
				}
			}
			
			return null;
		}
	}
}
