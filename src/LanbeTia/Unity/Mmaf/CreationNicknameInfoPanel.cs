/*
 * Shows the name of a nickname in the text under the "Main" child of the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class CreationNicknameInfoPanel : HudPanel
    {
        private RectTransform m_RectName;

        private Text m_TxtName;

        protected override void Awake()
        {
            base.Awake();

            m_RectName = m_Transform.FindRect("Main");
            // Expects a child "Main" that has a "Txt" text component.
            m_TxtName = m_RectName.FindComponent<Text>("Txt");
        }

        public void Initialise(NicknameProduct nickname)
        {
            m_TxtName.text = nickname.Name;
        }
    }
}
