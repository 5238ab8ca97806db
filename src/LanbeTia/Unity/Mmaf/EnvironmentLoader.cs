/*
 * Scene loader that replaces the whole loaded level rather than adding to it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/* Loads main environments - everything else */
	public class EnvironmentLoader : SceneLoader
	{
		public EnvironmentLoader(MonoBehaviour parent)
			: base(parent) {}
		
		protected override AsyncOperation StartAsyncSceneLoad(string name)
		{
			return Application.LoadLevelAsync(name);
		}
		
		protected override IEnumerator ChangeScene(System.Action callback)
		{
			while(WaitOnLoad())
				yield return null;
			
			m_Async.allowSceneActivation = true;
			m_Async = null;
			// Activation completes asynchronously, so this waits until the loaded level name no
			// longer equals Current, then 20 more frames, before OnComplete runs the callback.
			while(Application.loadedLevelName == Current)
				yield return null;
			
			for(int i = 0; i < 20; ++i)
				yield return null;
			
			OnComplete(callback);
		}
	}
}
