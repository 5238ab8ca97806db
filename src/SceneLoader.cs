/*
 * Base for asynchronous scene loaders that hold a loaded scene back until two signals arrive. Load
 * starts the load with scene activation off, clears both signals, records the name and runs the
 * subclass's ChangeScene coroutine on the parent MonoBehaviour. WaitOnLoad stays true until
 * progress reaches 0.9 and both AllowChange and CameraDone have been called. Subclasses finish by
 * calling OnComplete, which raises Complete with the caller's callback.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class SceneLoader
{
    protected bool m_Allowed;
    protected bool m_Paused;
    protected bool m_Camera;
    protected AsyncOperation m_Async;

    private MonoBehaviour m_Parent;
    
    /// <summary>
    /// The empty default handler lets Complete be raised with no subscribers.
    /// </summary>
    public event Action<Action> Complete = arg => { };

    public SceneLoader(MonoBehaviour parent)
    {
        m_Parent = parent;
    }

    public bool IsLoading { get { return m_Async != null; } }
    public float Progress { get { return m_Async.progress; } }
    public string Current { get; protected set; }
    public bool Paused { get; set; }
    /// <summary>
    /// Progress and IsLoaded read m_Async, so they only have meaning while IsLoading is true.
    /// </summary>
    protected bool IsLoaded { get { return m_Async.progress >= 0.9f; } }
    //---------------------------------------------

    public void AllowChange()
    {
        m_Allowed = true;
    }

    public void CameraDone()
    {
        m_Camera = true;
    }

    public bool Load(string name, Action callback = null)
    {
        // A second Load while one is running returns false and leaves the running load and its
        // callback untouched.
        if (m_Async == null)
        {
            m_Async = StartAsyncSceneLoad(name);
            m_Async.allowSceneActivation = false;
            m_Allowed = false;
            m_Camera = false;
            Current = name;
            m_Parent.StartCoroutine(ChangeScene(callback));
            return true;
        }
        return false;
    }

    protected bool WaitOnLoad()
    {
        // Unity holds progress at 0.9 while allowSceneActivation is false, so 0.9 means the data
        // is loaded and waiting to activate.
        return m_Async.progress < 0.9f || !m_Allowed || !m_Camera;
    }

    protected abstract AsyncOperation StartAsyncSceneLoad(string name);

    protected abstract IEnumerator ChangeScene(Action callback);

    protected void OnComplete(Action callback)
    {
        Complete(callback);
    }
}
