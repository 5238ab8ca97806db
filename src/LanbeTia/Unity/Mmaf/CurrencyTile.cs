/*
 * Renders one currency product tile. The tile shows either a game-currency price with that
 * currency's icon or a text-only price area for real-money and free products. A free real-money
 * offer's button is enabled only when the matching ad service is enabled, and the dialog triggers
 * the purchase effect through PlayFxPurchase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class CurrencyTile : IconTile<CurrencyProduct>
    {
        [SerializeField]
        private CurrencySprites m_Icons;

        [SerializeField]
        private UiEffect m_FxPurchase;

        private RectTransform m_RectCost;
        private RectTransform m_RectReal;

        private Image m_ImgCostIcon;
        private Text m_TxtGameCost;
        private Text m_TxtRealCost;

        protected override string ImgIconPath
        {
            get { return "ImgBg"; }
        }

        protected override void Awaken()
        {
            base.Awaken();

            // The child object names used here have to exist under the tile's transform, because
            // every lookup is made once, in Awaken.
            var rectBtns = m_Transform.FindRect("Buttons");
            m_RectCost = rectBtns.FindRect("Cost");
            m_RectReal = rectBtns.FindRect("Real");

            m_ImgCostIcon = m_RectCost.FindComponent<Image>("ImgIcon");
            m_TxtGameCost = m_RectCost.FindComponent<Text>("TxtCost");
            m_TxtRealCost = m_RectReal.FindComponent<Text>("TxtCost");
        }

        protected override void PopulateWith(CurrencyProduct data)
        {
            base.PopulateWith(data);

            bool isReal = data.Cost.Type == CurrencyType.Real;

            m_ImgCostIcon.sprite = m_Icons.GetImage(data.Cost.Type);

            // A price of 0 counts as free for either cost type and uses the real-price area. For
            // example, a free Soft-cost pack shows its name upper-cased there, with its button
            // enabled.
            var isFree = data.Cost.Price == 0;
            m_RectCost.SetActive(!isReal && !isFree);
            m_RectReal.SetActive(isReal || isFree);

            if (isFree)
            {
                // Free game-currency offers are always clickable; free real-money offers depend on
                // IsFreeCurrencyEnabled.
                m_Button.Toggle(!isReal || IsFreeCurrencyEnabled(data));
                m_TxtRealCost.text = data.Name.ToUpper();
            }
            else if (isReal)
            {
                m_TxtRealCost.text = data.GetRealPriceFormat();
            }
            else
            {
                // Game prices use N0 grouping, so 12500 shows as "12,500" in an English culture.
                m_TxtGameCost.text = data.Cost.Price.ToString("N0");
            }
        }

        public void PlayFxPurchase()
        {
            m_FxPurchase.Play();
        }

        /// <summary>
        /// Hard offers depend on the offer wall and Soft offers on video ads; any other main type
        /// is never enabled.
        /// </summary>
        private static bool IsFreeCurrencyEnabled(CurrencyProduct data)
        {
            var type = data.GetMainType();
            if (type == CurrencyType.Hard)
            {
                return DependantSingleton<OfferWall>.Instance.Enabled;
            }
            if (type == CurrencyType.Soft)
            {
                return DependantSingleton<VideoAds>.Instance.Enabled;
            }
            return false;
        }
    }
}
