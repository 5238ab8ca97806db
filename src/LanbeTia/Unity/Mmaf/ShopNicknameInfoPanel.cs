/*
 * Shows the selected nickname's name, lock summary, price and the equip or buy button. Pressing a
 * button raises EquipNickname or PurchaseNickname with the nickname stored by the last Initialise
 * call. Initialise with null hides both blocks and stores null, which the buttons would then pass
 * on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class ShopNicknameInfoPanel : HudPanel {
        [SerializeField]
        private CurrencySprites m_CurrencyIcons;
        [SerializeField]
        private UiEffect m_FxPurchase;

        private List<GameObject> m_ToggleObjs;
        private GameObject m_Equipped;
        private RectButton m_BtnEquip; 
        private RectButton m_BtnBuy;
        private RectTransform m_RectLocked;
        private RectTransform m_RectName;
        private Image m_ImgCostIcon;
        private Text m_TxtSummary;
        private Text m_TxtName;
        private Text m_TxtCost;
        private NicknameProduct m_Nickname;

        /// <summary>
        /// The empty default handlers let Invoke run when nothing has subscribed.
        /// </summary>
        public event System.Action<NicknameProduct> PurchaseNickname = arg => {};
        public event System.Action<NicknameProduct> EquipNickname = arg => {};

        protected override void Awake() {
            base.Awake();

            RectTransform rectBanner = m_Transform.FindRect("Banner");
            RectTransform rectMain = m_Transform.FindRect("Main");

            // Toggle shows and hides only these two blocks, not the panel's own object.
            m_ToggleObjs = new List<GameObject>() {rectBanner.gameObject, rectMain.gameObject};

            m_Equipped = rectBanner.FindGameObject("Equipped");
            m_BtnEquip = rectBanner.FindComponent<RectButton>("BtnEquip");
            m_BtnBuy = rectBanner.FindComponent<RectButton>("BtnBuy");

            m_RectLocked = rectMain.FindRect("Locked");
            m_RectName = rectMain.FindRect("Standard");

            // The cost icon and text are children of the buy button, so they hide along with it.
            m_ImgCostIcon = m_BtnBuy.transform.FindComponent<Image>("ImgIcon");
            m_TxtCost = m_BtnBuy.transform.FindComponent<Text>("TxtCost");

            m_TxtSummary = m_RectLocked.FindComponent<Text>("Summary/Txt");
            m_TxtName = m_RectName.FindComponent<Text>("Txt");
        }

        public override void Toggle(bool state) {
            m_ToggleObjs.ForEach(obj => obj.SetActive(state));
        }

        public void Initialise(NicknameProduct nickname) {
            Toggle(nickname != null);

            if (nickname != null) {
                m_ImgCostIcon.sprite = m_CurrencyIcons.GetImage(nickname.Cost.Type);
                m_TxtCost.text = nickname.Cost.Price.ToString("N0");
                m_TxtSummary.text = nickname.Summary;
                m_TxtName.text = nickname.Name;

                string currentNickname = GameState.Fighter.Nickname.CurrentId;
                // A nickname counts as equipped when its id matches the fighter's current nickname
                // id.
                bool equipped = currentNickname == nickname.Id;

                // A locked nickname shows its summary and never the buy button. An owned nickname
                // that isn't equipped shows the equip button, and an equipped one shows only the
                // equipped badge. A nickname that is neither owned nor locked shows the buy
                // button.
                m_RectLocked.SetActive(nickname.IsLocked());
                m_BtnEquip.SetActive(nickname.IsOwned() && !equipped);
                m_BtnBuy.SetActive(!nickname.IsOwned() && !nickname.IsLocked());
                m_Equipped.SetActive(equipped);
            }

            // The nickname is stored even when null, so the buttons always report the latest
            // selection.
            m_Nickname = nickname;
        }

        public void PlayFxPurchase() {
            if(m_FxPurchase != null) {
                m_FxPurchase.Play();
            }
        }

        public void OnBtnEquip(Interaction eventData) {
            EquipNickname.Invoke(m_Nickname);
        }

        public void OnBtnBuy(Interaction eventData) {
            PurchaseNickname.Invoke(m_Nickname);
        }
    }
}
