using LanbeTia.Unity.Mmaf;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class LoadingDialog : Dialog
    {
        private const int MaxTips = 19;

        private Text m_TxtTip;

        /// <summary>
        /// Override when the the dialogue must be manually controlled by calling Show
        /// </summary>
        public override bool AutoPlay
        { 
            get { return false; }
        }

        /// <summary>
        /// Unity awake method. Inherit from CanvasSingleton if being used on a singleton class.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_TxtTip = m_Transform.FindComponent<Text>("Tip/Txt");
        }

        protected override void Start()
        {
            base.Start();
            // Show a random tip
            int index = Utilities.GetRandom(1, MaxTips);
            m_TxtTip.LocaliseText("tip" + index);
        }

        public void Show(bool fade, Action callback)
        {
            if (fade)
            {
                m_Animation.Play(TransitionType.Enter, TransitionDirection.Forward, callback);
            }
            else
            {
                // Without a fade, the dialog snaps in and the callback waits two frames,
                // presumably so the shown state renders first.
                Transition(TransitionType.Enter, TransitionDirection.None);
                this.WaitForFrames(2, callback);
            }

            PrefabSingleton<MusicMan>.Instance.Loading();
        }
    }
}
