/*
 * Adds a fight button to the shared Dialog behaviour: Awake caches the button and its label by
 * child path, and pressing it either raises BtnFight or, with no subscriber, closes the dialog.
 */
using System;
using UnityEngine;
using Text = UnityEngine.UI.Text;

namespace LanbeTia.Unity.Mmaf
{
    public class DialogFriend : Dialog
    {
        #region Events
        public event Action BtnFight;
        #endregion // Events

        protected RectButton m_BtnFight;
        protected Text m_TxtBtnFight;

        protected override void Awake()
        {
            base.Awake();
            m_BtnFight = m_Transform.FindComponent<RectButton>("BtnFight");
            m_TxtBtnFight = m_Transform.FindComponent<Text>("BtnFight/Txt");
        }

        public void SetBtnFightText(string key)
        {
            // The key is wrapped as dialog-<key>-button, so a key of rematch looks up
            // dialog-rematch-button.
            m_TxtBtnFight.LocaliseText("dialog-" + key + "-button");
        }

        public virtual void OnBtnFight(Interaction eventData)
        {
            // With no handler attached the button behaves as close, and no analytics call is made.
            if (BtnFight == null)
            {
                OnBtnClose(eventData);
                return;
            }

            MMAFAnalytics.OsPvP();
            BtnFight();
        }

        public void ToggleFightButton(bool state)
        {
            m_BtnFight.Toggle(state);
        }
    }
}
