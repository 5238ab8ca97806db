/*
 * Plays named UI effects by cloning prefabs under this rect, with at most one live instance per
 * name. Awake builds the name-to-prefab map, Play spawns and tracks an instance, and Stop or
 * StopAllEffects remove instances from the active list and destroy them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class PrefabEffectsContainer : MonoBehaviour
	{
		[SerializeField] private List<GameObject> m_Prefabs;
		private Dictionary<string, GameObject> m_Effects;
		
		private RectTransform m_Parent;
		
		private List<UiEffect> m_ActiveEffects;

		private void Awake()
		{
			m_Parent = transform.ToRect();
			m_Effects = new Dictionary<string, GameObject>();
			
			// Keyed by GameObject name, so two prefabs sharing a name make Dictionary.Add throw
			// here.
			m_Prefabs.ForEach(p => m_Effects.Add(p.name, p));
			
			m_ActiveEffects = new List<UiEffect>();
		}
		
		/// <summary>
		/// The callback runs when the effect ends, or at once when there is none to play.
		/// </summary>
		public void Play(string name, Action callback)
		{
			if(m_Effects.ContainsKey(name))
			{
				var fx = SpawnEffect(m_Effects[name]);
				if(fx != null)
				{
					fx.Play(callback);
					return;
				}
			}
			callback.AttemptInvoke();
		}
		
		public void Stop(string name)
		{
			var fx = FindEffect(name);
			while(fx != null)
			{
				StopEffect(fx);
				fx = FindEffect(name);
			}
		}
		
		public void StopAllEffects()
		{
			// Iterates a copy because StopEffect removes from m_ActiveEffects, which would break
			// an enumeration of the list itself.
			new List<UiEffect>(m_ActiveEffects).ForEach(fx =>
			{
				StopEffect(fx);
			});
		}
		
		private UiEffect FindEffect(string name)
		{
			return m_ActiveEffects.Find(fx => fx.name == name);
		}
		
		private UiEffect SpawnEffect(GameObject prefab)
		{
			// Returns null while an effect with this name is active, so Play then invokes the
			// callback at once instead of stacking a second copy.
			if(FindEffect(prefab.name) == null)
			{
				var fx = prefab.Clone<UiEffect>();
				var t = fx.GetRect<UiEffect>();
				t.SetParent(m_Parent, false);
				t.anchoredPosition = Vector2.zero;
				t.sizeDelta = Vector2.zero;
				m_ActiveEffects.Add(fx);
				return fx;
			}
			
			return null;
		}
		
		private void StopEffect(UiEffect fx)
		{
			if(fx != null)
			{
				m_ActiveEffects.Remove(fx);
				Destroy(fx.gameObject);
				fx.Stop();
			}
		}
	}
}
