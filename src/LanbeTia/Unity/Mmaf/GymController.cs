namespace LanbeTia.Unity.Mmaf
{

	using UnityEngine;

	using System;

	using System.Collections.Generic;

	using LanbeTia.Unity.Json;


	/// <summary>
	/// Gym controller.
	/// </summary>
	public class GymController : EnvironmentController
	{
		/// <summary>
		/// Default fighter scroll eg Idle.
		/// </summary>
		public const float DefaultScroll = 0.625f;

		/// <summary>
		/// The hook to fire when a pleb is loaded.
		/// </summary>
		static Action<PlebPairController> plebLoadedHook;

		/// <summary>
		/// Gets the gym hotspots.
		/// </summary>
		/// <value>The hotspots.</value>
		public List<HotspotMarker> Hotspots { get; private set; }

		/// <summary>
		/// Gets the current scroll position of the Gym.
		/// </summary>
		/// <value>The scroll position.</value>
		public float GymScroll { get; private set; }

		/// <summary>
		/// Wake this instance.
		/// </summary>
		protected override void Awake()
		{
			// Go ahead.
			base.Awake();

			// Obtain a reference to the ScrollerPath.
			ScrollerPath scroll = this.GetPath("MenuScroller") as ScrollerPath;

			// Obtain the gym hotspots.
			this.Hotspots = scroll.Hotspots;

			// Set the default scroll.
			this.ResetScroll();
		}

		/// <summary>
		/// Initialise the gym environment.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public override void Initialise(Action callback)
		{
			// Create the task.
			Task task = new Task(2, () =>
			{ this.OnTeamGymLoaded(callback); });

			// Initialise the base first.
			base.Initialise(task.Increment);

			// Go ahead.
			this.SetTeam(GameState.Fighter.Team.CurrentTeam, task.Increment);
		}

		/// <summary>
		/// Called when screen swapped.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		public override void OnScreenSwitched(string from, string to)
		{
			// Go ahead.
			base.OnScreenSwitched(from, to);

			// Check that we have arrived at the HUD.
			if (to == typeof(GymHud).Name)
			{
				// Find the hotspot specified by the from string.
				HotspotMarker hotspot = this.FindHotspot(from);

				// Confirm it is not null and that it has this environment type.
				if (hotspot != null && hotspot.Environment == this.GetType().Name)
				{
					// Go ahead.
					this.SetScroll(hotspot.Time);
				}
			}

			// Check that to disable.
			if (this.DisableMenOnLoad)
			{
				// Go ahead.
				this.DisableNonPlebs();
			}

			// Turn non plebs back off.
			this.DisableMenOnLoad = true;
		}
		
		/// <summary>
		/// Disables the non plebs.
		/// </summary>
		public void DisableNonPlebs()
		{
			// Cycle through the children.
			for (int i = 0; i < this.m_FighterRoot.childCount; i++)
			{
				// Obtain the transform.
				Transform child = this.m_FighterRoot.GetChild(i);

				// Check the name.
				if (child.name != "Plebs")
				{
					// Obtain the FighterController.
					FighterController controller = child.GetComponent<FighterController>();

					// Confirm it is not null.
					if (controller != null)
					{
						// Go ahead.
						controller.ResetRotatation();
					}

					// Go ahead.
					child.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Finds the hotspot for a screen.
		/// </summary>
		/// <returns>The hotspot.</returns>
		/// <param name="hudType">Screen.</param>
		public HotspotMarker FindHotspot(Type hudType)
		{
			// Find with name specified.
			return this.FindHotspot(hudType.Name);
		}

		/// <summary>
		/// Finds the hotspot for a screen.
		/// </summary>
		/// <returns>The hotspot.</returns>
		/// <param name="screen">Screen.</param>
		HotspotMarker FindHotspot(string screen)
		{
			// Find.
			return this.Hotspots.Find(h => h.Screen == screen);
		}

		/// <summary>
		/// Sets the new scroll value.
		/// </summary>
		/// <param name="newScroll">New scroll.</param>
		public void SetScroll(float newScroll)
		{
			// Go ahead.
			this.GymScroll = newScroll;
		}

		/// <summary>
		/// Resets the scroll.
		/// </summary>
		public void ResetScroll()
		{
			// Go ahead.
			this.GymScroll = DefaultScroll;
		}
		
		/// <summary>
		/// Sets the team.
		/// </summary>
		/// <param name="team">Team.</param>
		/// <param name="callback">Callback.</param>
		void SetTeam(Team team, Action callback)
		{
			// Obtain the scene load operation object.
			AsyncOperation sceneLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(team.Id);

			// Wait until the scene has completed loading.
			this.WaitUntil(() => sceneLoad.isDone, () => this.OnLoadedScene(callback));
		}

		/// <summary>
		/// Called when the team scene has loaded.
		/// </summary>
		/// <param name="callback">Callback.</param>
		void OnLoadedScene(Action callback)
		{
			// Find the GymRoot within the newly loaded scene.
			GameObject gymRoot = GameObject.Find("GymRoot");

			// Find the Model within the root.
			Transform model = gymRoot.transform.FindChild("Model");

			// Destroy any children.
			this.m_ModelRoot.DestroyChildren();

			// Move over the decoration transforms.
			while (model.childCount > 0)
			{
				// Obtain the first child.
				Transform child = model.GetChild(0);

				// Go ahead.
				child.SetParent(this.m_ModelRoot, true);
			}

			// Destroy the GameObject.
			Destroy(gymRoot);

			// Skip some frames then callback.
			this.WaitForFrames(5, callback);
		}

		/// <summary>
		/// Called when the team gym has loaded.
		/// </summary>
		/// <param name="callback">Callback.</param>
		void OnTeamGymLoaded(Action callback)
		{
			// Find the plebs.
			List<PlebPairController> plebs = this.m_FighterRoot.GetComponentsInChildren<PlebPairController>().ToList();

			// Check whether the tutorial is complete.
			if (TutorialManager.Instance.IsComplete())
			{
				// Create the task.
				Task task = new Task(plebs.Count, callback);

				// Cycle plebs.
				plebs.ForEach(p => p.Load(task.Increment));
			}
			else
			{
				// Disable.
				this.m_PlebsEnabled = false;

				// Hide the plebs.
				plebs.ForEach(p => p.SetActive(false));

				// Obtain the tutorial stage.
				TutorialStage stage = TutorialManager.Instance.GetStage();

				// Check if it is the create fighter stage.
				if (stage == TutorialStage.CreateFighter)
				{
					// Start the tutorial.
					CombatInfo.Instance.StartTutorialFight();

					// Combat initialisation.
					CombatInfo.Instance.Director.EnvironmentInitialise(() =>
					{ this.OnTutorialGymInitialised(callback); });
				}
				else
				{
					// Fire the callback.
					callback.AttemptInvoke();
				}
			}
		}

		/// <summary>
		/// Called when the tutorial gym has initialised.
		/// </summary>
		/// <param name="callback">Callback.</param>
		void OnTutorialGymInitialised(Action callback)
		{
			// Hide the fighter.
			CombatInfo.Instance.Director.Controller.SetActive(false);

			// Signal completion.
			callback.AttemptInvoke();
		}
	}
}
