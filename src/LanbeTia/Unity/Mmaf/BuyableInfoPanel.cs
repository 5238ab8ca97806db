/*
 * Adds a buy banner to the product info panel. Each time the selected colour variation changes,
 * the banner shows either an owned badge or a buy button with that variation's currency icon and
 * price. Pressing the buy button raises Purchase with the variant to buy. That variant is the
 * bundle's variant when the variation belongs to a bundle, and otherwise the product's variant
 * with the variation's id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class BuyableInfoPanel : ProductInfoPanel {
        [SerializeField]
        private CurrencySprites m_CurrencyIcons;
        [SerializeField]
        private UiEffect m_FxPurchase;

        private GameObject m_ObjOwned;
        private GameObject m_ObjBuy;
        private Image m_ImgCostIcon;
        private Text m_TxtCost;

        /// <summary>
        /// The empty default handler lets Invoke run when nothing has subscribed.
        /// </summary>
        public event System.Action<EquippableVariant> Purchase = arg => {};

        protected override void Awake() {
            base.Awake();
            RectTransform rectBanner = m_Transform.FindRect("Banner");

            m_ImgCostIcon = rectBanner.FindComponent<Image>("BtnBuy/ImgIcon");
            m_TxtCost = rectBanner.FindComponent<Text>("BtnBuy/TxtCost");
            m_ObjOwned = rectBanner.FindGameObject("Owned");
            m_ObjBuy = rectBanner.FindGameObject("BtnBuy");

            // Adding the banner to the base panel's object list means Toggle shows and hides it
            // together with the main block.
            m_Objs.Add(rectBanner.gameObject);
        }

        protected override void OnVariationChanged(){
            // Skin colours always count as owned, so a skin colour never shows a buy button.
            bool owned = m_Variation.IsOwned() || this.m_Product is SkinColour;
            // The owned badge appears only in Both view mode, so in any other mode an owned
            // variation shows neither the badge nor the button.
            bool showOwned = m_ViewMode == ProductViewMode.Both;
            m_ObjOwned.SetActive(owned && showOwned);
            m_ObjBuy.SetActive(!owned);

            // The icon and price are set even when the buy button is hidden, so they are already
            // correct if it is shown later.
            m_ImgCostIcon.sprite = m_CurrencyIcons.GetImage(m_Variation.Cost.Type);
            // "N0" adds group separators and drops decimals, so a price of 12500 shows as "12,500"
            // in an English culture.
            m_TxtCost.text = m_Variation.Cost.Price.ToString("N0");
        }

        public void PlayFxPurchase() {
            if (m_FxPurchase != null) {
                m_FxPurchase.Play();
            }
        }

        public void OnBtnBuy(Interaction eventData) {
            if (m_Variation.IsInBundle) {
                Purchase.Invoke(m_Variation.Bundle.GetVariant());
            } else {
                Purchase.Invoke(m_Product.GetVariant(m_Variation.Id));
            }
        }
    }
}
