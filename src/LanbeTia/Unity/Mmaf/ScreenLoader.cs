/*
 * Scene loader that adds HUD screens additively; ChangeScene raises SwitchScreen once loading is
 * ready, releases activation, and completes only after a HudController other than the one present
 * beforehand appears.
 */
using System.Collections;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/* Loads screens (UI and camera) */
	public class ScreenLoader : SceneLoader
	{
		private const int FramesToWait = 10;
		
		public event System.Action SwitchScreen = delegate {};
		
		public ScreenLoader(MonoBehaviour parent)
			: base(parent) {}
		
		protected override AsyncOperation StartAsyncSceneLoad(string name)
		{
			return Application.LoadLevelAdditiveAsync(name);
		}
		
		protected override IEnumerator ChangeScene(System.Action callback)
		{
			while(WaitOnLoad())
				yield return null;
			
			SwitchScreen();
			// Captured before activation so HasControllerInScene can tell the newly loaded HUD
			// from the existing one.
			var oldHud = Object.FindObjectOfType<HudController>();
			
			m_Async.allowSceneActivation = true;
			m_Async = null;
			while(!HasControllerInScene(oldHud))
				yield return null;
			
			OnComplete(callback);
		}
		
		private bool HasControllerInScene(HudController oldHud)
		{
			var list = Object.FindObjectsOfType<HudController>();
			foreach (HudController c in list) 
			{
				if (c != oldHud) {
					return true;
				}
			}
			
			return false;
		}
	}
}
