/*
 * Loads a level asynchronously for SceneLoader, then once the base gates clear it activates the
 * scene, waits for the level change and 20 more frames, and raises Complete.
 */
using System.Collections;
using UnityEngine;

public class EnvironmentLoader : SceneLoader
{
    public EnvironmentLoader(MonoBehaviour parent) : base(parent) { }

    protected override AsyncOperation StartAsyncSceneLoad(string name)
    {
        return Application.LoadLevelAsync(name);
    }

    protected override IEnumerator ChangeScene(System.Action callback)
    {
        
        while (WaitOnLoad())
        {
            yield return null;
        }
        m_Async.allowSceneActivation = true;
        // Clearing m_Async makes IsLoading false, so Load will accept the next request.
        m_Async = null;
        while (Application.loadedLevelName == Current)
        {
            yield return null;
        }

        int frames = 0;
        while (frames < 20)
        {
            yield return null;
            frames++;
        }

        OnComplete(callback);
    }
}
