/*
 * A tutorial tied to one TutorialArea; TutorialData keeps one standalone per area.
 */
using System;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TutorialStandalone : Tutorial
    {
        [SerializeField]
        private TutorialArea m_Area;

        public TutorialArea Area { get { return m_Area; } }
    }
}
