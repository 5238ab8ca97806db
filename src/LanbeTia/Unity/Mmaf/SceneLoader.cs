/*
 * A base class for loading a scene asynchronously while holding back its activation. Load starts
 * the operation with activation off and runs the subclass's ChangeScene coroutine on the parent
 * behaviour. WaitOnLoad stays true until the load reaches 0.9 and both AllowChange and CameraDone
 * have been called. Subclasses provide the load itself and raise Complete through OnComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/* Abstract loader class, handles timing of async loading */
	public abstract class SceneLoader
	{
		protected bool m_Allowed;
		protected bool m_Paused;
		/// <summary>
		/// Set by CameraDone and cleared at the start of each Load.
		/// </summary>
		protected bool m_Camera;
		
		protected AsyncOperation m_Async;
		
		/// <summary>
		/// Starts with an empty delegate, so OnComplete can raise it with no subscribers.
		/// </summary>
		public event System.Action<System.Action> Complete = delegate {};
		
		private MonoBehaviour m_Parent;
		
		public bool IsLoading { get { return m_Async != null; } }
		/// <summary>
		/// Reads the operation directly, so it is only meaningful while IsLoading.
		/// </summary>
		public float Progress { get { return m_Async.progress; } }
		
		public string Current { get; protected set; }
		public bool Paused { get; set; }
		
		/// <summary>
		/// Unity's AsyncOperation stops at 0.9 progress while allowSceneActivation is false, so 0.9
		/// means loaded but not yet activated.
		/// </summary>
		protected bool IsLoaded { get { return m_Async.progress >= 0.9f; } }
		
		public SceneLoader(MonoBehaviour parent)
		{
			m_Parent = parent;
		}
		
		public void AllowChange()
		{
			m_Allowed = true;
		}
		
		public void CameraDone()
		{
			m_Camera = true;
		}
		
		public bool Load(string name, System.Action callback = null)
		{
			// Starts only while m_Async is null; a second call before it is cleared returns false
			// and drops its callback.
			if(m_Async == null)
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
			return m_Async.progress < 0.9f || !m_Allowed || !m_Camera;
		}

		protected void OnComplete(System.Action callback)
		{
			Complete(callback);
		}
		
		protected abstract AsyncOperation StartAsyncSceneLoad(string name);
		
		protected abstract IEnumerator ChangeScene(System.Action callback);
	}
}
