/*
 * Offers one sale pack for purchase, with its artwork and price, and sends analytics for open,
 * complete and fail. Initialise must run before the buttons or Close are used, since they rely on
 * the stored product.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using UnityEngine.UI;

    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;

    public class SalePackDialog : Dialog
    {
        private CurrencyProduct m_SalePack;
        private Image m_ImgSpinner;
        private Image m_ImgBg;

        protected override void Awake()
        {
            base.Awake();

            m_ImgBg = m_RectContent.FindComponent<Image>("ImgBg");            m_ImgSpinner = m_RectContent.FindComponent<Image>("ImgSpinner");
        }

        public void Initialise(CurrencyProduct product)
        {
            Singleton<MMAFAnalytics>.Instance.OfferPack("open", product);
            m_ImgSpinner.SetActive<Image>(true);

            // The spinner shows until loading finishes, then stays only if no sprite was applied.
            m_ImgBg.LoadAndApplyIcon(product.SpriteId, product.LoadImage, () => m_ImgSpinner.SetActive<Image>(m_ImgBg.sprite == null), suffix: "SaleDialog");

            m_TxtBtnPrimary.text = product.GetRealPriceFormat();
            // Marks the pack as seen as soon as the dialog is filled, whether or not it is bought.
            GameState.User.FirstTime.SeenSalePack(product.Id);

            m_SalePack = product;
        }

        public override void OnBtnPrimary(Interaction eventData)
        {
            // A failed purchase does nothing, leaving the dialog open.
            DependantSingleton<Billing>.Instance.Purchase(m_SalePack, (success) =>
            {
                if (success)
                {
                    GameState.User.FirstTime.BoughtSalePack(m_SalePack.Id);
                    m_SalePack.Purchase();
                    if (m_SalePack.Reward != null)
                    {
                        RewardDialog reward = CanvasSingleton<Dialogger>.Instance.Reward();
                        reward.Initialise(m_SalePack.Reward);
                    }
                    base.OnBtnPrimary(eventData);
                    Singleton<MMAFAnalytics>.Instance.OfferPack("complete", m_SalePack);
                }
            });
        }

        public override void Close()
        {
            base.Close();
            // Logged on every close, after the base close runs.
            Singleton<MMAFAnalytics>.Instance.OfferPack("fail", m_SalePack);
        }
    }
}
