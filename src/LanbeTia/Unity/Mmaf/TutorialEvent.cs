/*
 * Serializable tutorial step whose settings are filled in the inspector and exposed through
 * read-only properties: the buttons left active, effects with their delays, whether an arrow shows
 * with its position and anchors, and a persistence flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	/* Event within the tutorial */
	[Serializable]
	public class TutorialEvent : Tutorial
	{
		[SerializeField] private List<TutorialButton> m_ActiveButtons;
		[SerializeField] private List<TutorialEffect> m_Effects;
		[SerializeField] private float m_EffectDelay;
		[SerializeField] private float m_LockEffectDelay;
		
		[SerializeField] private bool m_ArrowEnabled;
		[SerializeField] private Vector2 m_ArrowPosition;
		[SerializeField] private Vector2 m_ArrowAnchorMin;
		[SerializeField] private Vector2 m_ArrowAnchorMax;
		
		[SerializeField] private bool m_IncreasePersistence;
		
		/// <summary>
		/// Returns the stored list itself, so changes made by a caller alter this event's data.
		/// </summary>
		public List<TutorialButton> ActiveButtons { get { return m_ActiveButtons; } }
		public List<TutorialEffect> Effects { get { return m_Effects; } }
		public float EffectDelay { get { return m_EffectDelay; } }
		public float LockEffectDelay { get { return m_LockEffectDelay; } }
		public bool ArrowEnabled { get { return m_ArrowEnabled; } }
		public Vector2 ArrowPosition { get { return m_ArrowPosition; } }
		public Vector2 ArrowAnchorMin { get { return m_ArrowAnchorMin; } }
		public Vector2 ArrowAnchorMax { get { return m_ArrowAnchorMax; } }
		public bool IncreasePersistence { get { return m_IncreasePersistence; } }
	}
}
