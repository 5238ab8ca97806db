/*
 * Shows the details of one nickname and passes buy and equip taps on to listeners. Initialise
 * fills in the cost icon and price, the locked summary and the name. It then picks which controls
 * show from the nickname's owned, locked and current state. Passing null hides the whole panel.
 * The last nickname given is kept so the button handlers can raise PurchaseNickname or
 * EquipNickname with it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class FighterNicknameInfoPanel : HudPanel
{
    // ----------------------------------------
    // Fields
    // ----------------------------------------

    // Events
    public event Action<NicknameProduct> PurchaseNickname = delegate { };
    /// <summary>
    /// Both events start with an empty delegate, so raising them with no subscribers does not
    /// throw.
    /// </summary>
    public event Action<NicknameProduct> EquipNickname = delegate { };

    // Serialized
    [SerializeField]
    private CurrencySprites m_CurrencyIcons;

    [SerializeField]
    private UiEffect m_FxPurchase;

    // Private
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

    // ----------------------------------------
    // Unity Methods
    // ----------------------------------------

    protected override void Awake()
    {
        base.Awake();

        var rectBanner = m_Transform.FindRect("Banner");
        var rectMain = m_Transform.FindRect("Main");

        // GO lists
        m_ToggleObjs = new List<GameObject> {
            rectBanner.gameObject,
            rectMain.gameObject,
        };

        m_Equipped = rectBanner.FindGameObject("Equipped");

        m_BtnEquip = rectBanner.FindComponent<RectButton>("BtnEquip");
        m_BtnBuy = rectBanner.FindComponent<RectButton>("BtnBuy");

        m_RectLocked = rectMain.FindRect("Locked");
        m_RectName = rectMain.FindRect("Standard");

        m_ImgCostIcon = m_BtnBuy.transform.FindComponent<Image>("ImgIcon");
        m_TxtCost = m_BtnBuy.transform.FindComponent<Text>("TxtCost");
        m_TxtSummary = m_RectLocked.FindComponent<Text>("Summary/Txt");
        m_TxtName = m_RectName.FindComponent<Text>("Txt");
    }

    // ----------------------------------------
    // Methods
    // ----------------------------------------

    public override void Toggle(bool state)
    {
        // Showing or hiding the panel only switches the Banner and Main objects, which hold every
        // control set up in Awake.
        m_ToggleObjs.ForEach(obj => obj.SetActive(state));
    }

    public void Initialise(NicknameProduct nickname)
    {
        // Panel state
        Toggle(nickname != null);

        if (nickname != null) {
            // Cost
            m_ImgCostIcon.sprite = m_CurrencyIcons.GetImage(nickname.Cost.Type);
            m_TxtCost.text = nickname.Cost.Price.ToString("N0");

            // Description
            m_TxtSummary.text = nickname.Summary;

            // Name
            m_TxtName.text = nickname.Name;
            // The name's rect is widened to fit the text just set.
            m_RectName.StretchToFitWidth(m_TxtName);

            // UI toggling
            var curId = GameState.Fighter.Nickname.CurrentId;
            // Compares against the fighter's equipped nickname id, which decides between the Equip
            // button and the Equipped marker.
            var isCurrent = curId == nickname.Id;
            m_RectLocked.SetActive(nickname.IsLocked());
            // Equip needs the nickname to be owned and not already current. Buy needs it to be
            // unowned and not locked. A locked, unowned nickname therefore shows only its locked
            // summary.
            m_BtnEquip.SetActive(nickname.IsOwned() && !isCurrent);
            m_BtnBuy.SetActive(!nickname.IsOwned() && !nickname.IsLocked());
            m_Equipped.SetActive(isCurrent);
        }

        // Reference
        m_Nickname = nickname;
    }

    public void PlayFxPurchase()
    {
        // The purchase effect is an optional serialized field; with none assigned, nothing plays.
        if (m_FxPurchase != null) {
            m_FxPurchase.Play();
        }
    }

    // ----------------------------------------
    // Event Handlers
    // ----------------------------------------

    public void OnBtnEquip(Interaction eventData)
    {
        // Raises with whatever Initialise stored last; a null nickname hides the banner that holds
        // these buttons.
        EquipNickname(m_Nickname);
    }

    public void OnBtnBuy(Interaction eventData)
    {
        PurchaseNickname(m_Nickname);
    }
}
