/*
 * Renders one VIP quest tile and works out whether it can be pressed. Its background is picked by
 * the quest's position in the VIP quest list. IsCurrent and IsEnabled are set from the user's
 * quest progress and read by FighterManagementHud when the tile is tapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {

    public class VipQuestTile : Tile<Quest> {

        public bool IsEnabled { get; private set; }
        public bool IsCurrent { get; private set; }

        [SerializeField]
        private List<Sprite>  m_Images = null;

        private Image
            m_ImgArrow = null,
            m_ImgBg = null;

        private Text m_TxtTitle = null;

        protected override void Awaken() {
            base.Awaken();

            m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
            m_ImgArrow = m_Transform.FindComponent<Image>("ImgArrow");

            m_TxtTitle = m_Transform.FindComponent<Text>("Txt");
        }

        protected override void PopulateWith(Quest data) {
            List<Quest> quests = Singleton<Data>.Instance.Quests.GetVipQuests();
            int index = quests.IndexOf(data);

            // m_Images must hold one sprite per VIP quest, in the same order as GetVipQuests.
            m_ImgBg.sprite = m_Images[index];

            bool isComplete = GameState.User.Quests.IsVipComplete(data.Id);
            Quest currentQuest = GameState.User.Quests.GetActiveVipQuest();
            // Only the user's active VIP quest is current. Completed quests are enabled too, so
            // quests not yet reached stay disabled.
            IsCurrent = data.Id == currentQuest.Id;
            IsEnabled = IsCurrent || isComplete;

            m_Button.ToggleEnabled(IsEnabled);
            m_TxtTitle.text = data.Name.ToUpper();
        }

        public void ToggleArrow(bool state) {
            m_ImgArrow.SetActive(state);
        }

    }

}
