/*
 * Fills a shop tile for one currency product: its icon, up to two reward amounts, and either a
 * real-money price or an in-game price with the paying currency's icon. PopulateWith shows either
 * the Cost group or the Real group depending on whether the cost type is Real. PlayFxPurchase
 * plays the purchase effect on demand.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For browsing in-game and real currency.
/// </summary>
public class CurrencyTile : IconTile<CurrencyProduct>
{
    [SerializeField] private CurrencySprites m_Icons;
    [SerializeField] private UiEffect m_FxPurchase;

    private GameObject m_Cost;
    private GameObject m_Real;

    private Image m_ImgCostIcon;

    /// <summary>
    /// Holds the two text lines found in Awake; rewards past the second are not displayed.
    /// </summary>
    private List<Text> m_TxtRewards;

    private Text m_TxtGameCost;
    private Text m_TxtRealCost;

    protected override string ImgIconPath { get { return "ImgBg"; } }

    #region Monobehaviour
    protected override void Awake()
    {
        base.Awake();

        m_ImgCostIcon = m_Transform.FindComponent<Image>("Cost/ImgIcon");
        m_TxtGameCost = m_Transform.FindComponent<Text>("Cost/TxtCost");
        m_TxtRealCost = m_Transform.FindComponent<Text>("Real/TxtCost");

        m_TxtRewards = new List<Text>()
        {
            m_Transform.FindComponent<Text>("Txt1"),
            m_Transform.FindComponent<Text>("Txt2")
        };

        m_Real = m_Transform.FindGameObject("Real");
        m_Cost = m_Transform.FindGameObject("Cost");
    }
    #endregion

    protected override void PopulateWith(CurrencyProduct data)
    {
        m_ImgIcon.LoadAndApplyIcon(data.SpriteId, data.LoadImage);

        bool isReal = (data.Cost.Type == CurrencyType.Real);

        for (int i = 0; i < m_TxtRewards.Count; i++)
        {
            // Shows a line only when a reward exists for it.
            m_TxtRewards[i].SetActive(i < data.Count);

            // Get the current reward.
            if (i < data.Count)
            {
                Tuple<CurrencyType, int> reward = data.GetReward(i);
                // Shows only the amount, with group separators: 12500 becomes 12,500 in an English
                // culture.
                m_TxtRewards[i].text = reward.B.ToString("N0");
            }
        }

        // Set even for real-money products, whose Cost group is then hidden.
        m_ImgCostIcon.sprite = m_Icons.GetImage(data.Cost.Type);

        m_Cost.SetActive(!isReal);
        m_Real.SetActive(isReal);

        if (isReal)
        {
            m_TxtRealCost.text = data.GetRealPriceFormat();
        }
        else
        {
            m_TxtGameCost.text = data.Cost.Price.ToString("N0");
        }
    }

    public void PlayFxPurchase()
    {
        m_FxPurchase.Play();
    }
}
