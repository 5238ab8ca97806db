/*
 * Panel that shows a team's name and summary, plus a banner. When the team is buyable, the banner
 * shows either an owned marker or a buy button with the team-switch cost. Initialise widens the
 * title rect to fit the name text. With buyable set, it compares the team with the game state's
 * current team to choose between the owned marker and the buy button. The buy button raises
 * SwitchTeam for a listener to handle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class TeamInfoPanel : HudPanel
{
    [SerializeField]
    private CurrencySprites m_CurrencyIcons = null;
    [SerializeField]
    private UiEffect m_FxPurchase = null;

    private RectTransform m_RectBanner;
    private RectTransform m_RectName;
    private GameObject m_ObjOwned;
    private GameObject m_ObjBuy;
    private Image m_ImgCostIcon;
    private Text m_TxtSummary;
    private Text m_TxtName;
    private Text m_TxtCost;

    public event Action SwitchTeam = () => { };

    protected override void Awake()
    {
        base.Awake();

        m_RectName = m_Transform.FindRect("Main/Title");
        m_RectBanner = m_Transform.FindRect("Banner");
        m_ObjOwned = m_RectBanner.FindGameObject("Owned");
        m_ObjBuy = m_RectBanner.FindGameObject("BtnBuy");
        m_ImgCostIcon = m_RectBanner.FindComponent<Image>("BtnBuy/ImgIcon");
        m_TxtSummary = m_Transform.FindComponent<Text>("Main/Summary/Txt");
        m_TxtName = m_Transform.FindComponent<Text>("Main/Title/Txt");
        m_TxtCost = m_RectBanner.FindComponent<Text>("BtnBuy/TxtCost");
    }

    public void Initialise(Team team, bool buyable)
    {
        m_TxtSummary.text = team.Summary;
        m_TxtName.text = team.Name;
        m_RectName.StretchToFitWidth(m_TxtName);
        m_RectBanner.SetActive(buyable);

        if (buyable)
        {
            var isOwned = GameState.Fighter.Team.CurrentTeam.Id == team.Id;
            m_ObjOwned.SetActive(isOwned); m_ObjBuy.SetActive(!isOwned);
        }
        
        var cost = TeamHud.SwitchCost;
        m_ImgCostIcon.sprite = m_CurrencyIcons.GetImage(cost.Type);
        // N0 formats with group separators and no decimals, so 1500 becomes "1,500" under an
        // English culture.
        m_TxtCost.text = cost.Price.ToString("N0");
    }

    public void OnBtnSwitchTeam(Interaction eventData)
    {
        SwitchTeam();
    }
}
