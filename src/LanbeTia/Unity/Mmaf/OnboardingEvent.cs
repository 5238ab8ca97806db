/*
 * Tutorial step that adds one serialized field naming the tutorial area to go to next.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class OnboardingEvent : TutorialStandalone
    {
        [SerializeField]
        private TutorialArea m_NextArea;

        public OnboardingEvent() : base() { }

        public TutorialArea NextArea { get { return m_NextArea; } }
    }
}
