using UnityEngine;
using System.Collections;

public class ScreenLoader : SceneLoader
{
	public event System.Action SwitchScreen = () => { };

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="parent">Parent.</param>
	public ScreenLoader(MonoBehaviour parent) : base(parent) { }

	const int FramesToWait = 10;

	/// <summary>
	/// Starts the async scene load.
	/// </summary>
	/// <returns>The async scene load.</returns>
	/// <param name="name">Name.</param>
	protected override AsyncOperation StartAsyncSceneLoad(string name)
	{
		return Application.LoadLevelAdditiveAsync(name);
	}
	
	/// <summary>
	/// Changes the scene to the one specified, and fires a callback on completion.
	/// </summary>
	/// <returns>Coroutine.</returns>
	/// <param name="callback">Callback.</param>
	protected override IEnumerator ChangeScene(System.Action callback)
	{
		// Blocks until the base loader reports the additive load is ready; the scene is not
		// activated yet, so the old screen stays visible meanwhile.
		while(WaitOnLoad())
		{
			yield return null;
		}

		// Fired before activation so listeners can tear down the old screen while its HUD is still
		// the only one found below.
		SwitchScreen();

		// attempt to find a hud controller in the new screen
		var oldHud = Object.FindObjectOfType<HudController>();

		// activate the new scene
		m_Async.allowSceneActivation = true;
		// Cleared so a later load starts from a fresh operation.
		m_Async = null;

		// wait for new scene HUDController to be enabled
		while(!HasControllerInScene(oldHud))
		{
			yield return null;
		}

		// Runs only once a HUD other than the old one exists, so the callback never sees a
		// half-built screen.
		OnComplete(callback);
	}


	/// <summary>
	/// Determines if there is a HUD controller in the scene. Makes sure old HUD controller is discounted.
	/// </summary>
	/// <param name="oldHud">Old Hud.</param>
	/// <returns>Whether there is a new HUD controller.</returns>
	private bool HasControllerInScene(HudController oldHud)
	{
		// find all HUD controllers 
		var huds = GameObject.FindObjectsOfType<HudController>();
		// With no HUD before the switch, oldHud is null and any HUD found counts as new.
		foreach(var hud in huds)
		{
			// return if at least one of them is a new hud
			if(hud != oldHud)
			{
				return true;
			}
		}

		return false;
	}
}
