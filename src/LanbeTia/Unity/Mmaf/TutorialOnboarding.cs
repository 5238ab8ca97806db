/*
 * A standalone tutorial that also names the area that follows it; TutorialData matches NextArea
 * when finding onboardings to remove.
 */
using System;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TutorialOnboarding : TutorialStandalone
    {
        public const string Prefix = "oe";

        [SerializeField]
        private TutorialArea m_NextArea;

        public TutorialArea NextArea { get { return m_NextArea; } }
    }
}
