/*
 * Shows the action buttons for the slot under the HUD cursor and reports presses as plain events.
 * The HUD subscribes to these events and does the actual delete, select, create or purchase.
 * Initialise picks one of three layouts: a real fighter, an owned empty slot, or an unowned slot
 * with its unlock price.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {

    public class FighterManagementPanel : HudPanel {

        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscriber does not throw
        /// a NullReferenceException.
        /// </summary>
        public event Action DeleteFighter = () => {};
		public event Action SelectFighter = () => {};
        public event Action CreateFighter = () => {};
        public event Action PurchaseSlot = () => {};

        private RectButton
        m_BtnDelete = null,
		m_BtnSelect = null,
        m_BtnCreate = null,
        m_BtnUnlock = null;

        private TextStretcher
        m_TxtCost = null;

        private Text
        m_TxtNickname = null,
        m_TxtTitle = null;

        protected override void Awake() {
            base.Awake();

            // Children are found by path under this panel, so the prefab hierarchy must keep these
            // names.
            m_BtnDelete = m_Transform.FindComponent<RectButton>("BtnDelete");
            m_BtnSelect = m_Transform.FindComponent<RectButton>("BtnSelect");
            m_BtnCreate = m_Transform.FindComponent<RectButton>("BtnCreate");
            m_BtnUnlock = m_Transform.FindComponent<RectButton>("BtnUnlock");
            m_TxtCost = m_Transform.FindComponent<TextStretcher>("BtnUnlock/Cost");
            m_TxtNickname = m_Transform.FindComponent<Text>("Info/TxtNickname");
            m_TxtTitle = m_Transform.FindComponent<Text>("TxtTitle");
        }

        public void Initialise(FighterProfile profile, int index, bool isSlotOwned) {
            bool hasFighter = profile != null;

            // Exactly one of unlock and create is visible when there is no fighter, chosen by slot
            // ownership. With a fighter, neither is visible.
            m_BtnUnlock.SetActive(!hasFighter && !isSlotOwned);
            m_BtnCreate.SetActive(!hasFighter && isSlotOwned);

            m_BtnSelect.SetActive(hasFighter);

            Cost cost = Data.Instance.Fighter.GetSlotCost(index);
            // The price is written even when the unlock button is hidden. "N0" adds group
            // separators and no decimals, so 1500 becomes "1,500" in an English culture.
            m_TxtCost.SetText(cost.Price.ToString("N0"));

            m_TxtNickname.SetActive(hasFighter);
            m_TxtTitle.SetActive(!hasFighter);

            m_BtnDelete.SetActive(hasFighter);

            if (hasFighter) {
                m_TxtNickname.text = profile.Name;
            }
        }

        public void OnDeleteFighter(Interaction eventData) {
            var dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
            dialog.SetBtnSecondaryText("delete-fighter-secondary");
            dialog.SetBtnPrimaryText("delete-fighter-primary");
            dialog.SetText("delete-fighter");
            dialog.SetTitle("delete-fighter");

            // Deletion is wired to the secondary button, and the dialog closes only after the
            // event has been raised.
            dialog.BtnSecondary += () => {
                DeleteFighter();
                dialog.Close();
            };

        }

        public void OnCreateFighter(Interaction eventData) {
            CreateFighter();
        }

        public void OnSelectFighter(Interaction eventData) {
            SelectFighter();
        }

        public void OnBuySlot(Interaction eventData) {
            PurchaseSlot();
        }

    }

}
