/*
 * Layout data for a tutorial dialog: position, width and a min/max anchor pair, loaded from data
 * and exposed read-only.
 */
using System;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TutorialDialogInfo
    {
        [SerializeField]
        private Vector2 m_DialogPosition;

        [SerializeField]
        private float m_DialogWidth;

        [SerializeField]
        private Vector2 m_AnchorMin;

        [SerializeField]
        private Vector2 m_AnchorMax;

        public Vector2 Position { get { return m_DialogPosition; } }
        public float Width { get { return m_DialogWidth; } }
        public Vector2 AnchorMin { get { return m_AnchorMin; } }
        public Vector2 AnchorMax { get { return m_AnchorMax; } }        
    }
}
