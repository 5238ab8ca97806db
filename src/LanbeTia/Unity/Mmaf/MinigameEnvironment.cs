/*
 * Switches a minigame environment and a serialized list of other transforms in opposite
 * directions, and finds components by name.
 */
#region using
using UnityEngine;
using System.Collections.Generic;
#endregion

namespace LanbeTia.Unity.Mmaf
{
    public class MinigameEnvironment : MonoBehaviour
    {
		[SerializeField] private List<Transform> m_ObjectsToDisable;
		private Transform m_Transform;
		
		#region Monobehaviour        
		private void Awake ()
		{
			// Toggle and Find use this cached transform, so both need Awake to have run first.
			m_Transform = transform;
		}
		#endregion

		public void Toggle (bool state)
		{
			m_Transform.SetActive (state);
			// Each listed object gets the inverse, so Toggle(true) hides them all.
			m_ObjectsToDisable.ForEach (obj => obj.SetActive (!state));
		}
		
		public T Find<T> (string name) where T:Component
		{
			return m_Transform.FindComponent<T> (name);
		}
    }
}
