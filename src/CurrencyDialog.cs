/*
 * Runs a currency shop with one panel per currency type behind a row of tabs. Awake finds the
 * panels, subscribes to tab, pack and refill events, and maps each currency type to a panel and an
 * effect. A caller chooses InitialiseAsFighter or InitialiseAsUser, which builds the tabs and
 * opens a first type. Later tab clicks and not-enough-funds redirects reopen through
 * PopulateCurrency or PopulateBundles, which filter the stock and hand it to SwitchPanel.
 * Purchases either go through billing for real-money packs or spend in-game currency, then refresh
 * the top bar and play effects.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class CurrencyDialog : Dialog
{
    [SerializeField]
    private UiEffect m_FxEnergy;
    [SerializeField]
    private UiEffect m_FxHard;
    [SerializeField]
    private UiEffect m_FxSoft;

    /// <summary>
    /// Sets the tab order; InitialiseTabs removes excluded types while keeping the remaining order.
    /// </summary>
    private readonly static List<CurrencyType> TabOrder = new List<CurrencyType>
    {
        CurrencyType.Hard,
        CurrencyType.Soft,
        CurrencyType.Real,
        CurrencyType.Energy
    };

    private Dictionary<CurrencyType, HudPanel> m_Panels;
    private Dictionary<CurrencyType, UiEffect> m_Fx;
    
    private HudPanel m_CurrentPanel;
    private CurrencyTilePanel m_BundlePanel;
    private CurrencyTilePanel m_HardPanel;
    private CurrencyTilePanel m_SoftPanel;
    private EnergyPanel m_EnergyPanel;
    private TabPanel m_TabPanel;
    private TopBar m_TopBar;

    protected override void Awake()
    {
        base.Awake();

        m_BundlePanel = m_Transform.FindComponent<CurrencyTilePanel>("BundlePanel");
        m_HardPanel = m_Transform.FindComponent<CurrencyTilePanel>("HardPanel");
        m_SoftPanel = m_Transform.FindComponent<CurrencyTilePanel>("SoftPanel");
        m_EnergyPanel = m_Transform.FindComponent<EnergyPanel>("EnergyPanel");
        m_TabPanel = GetComponentInChildren<TabPanel>();

        m_TabPanel.Selected += OnTabSelected;
        m_EnergyPanel.RefillEnergy += OnRefillEnergy;

        m_BundlePanel.Selected += OnPackSelected;
        m_HardPanel.Selected += OnPackSelected;
        m_SoftPanel.Selected += OnPackSelected;

        m_TopBar = GetComponentInChildren<TopBar>();

        // Real-money products are shown on the bundle panel, so CurrencyType.Real maps to
        // m_BundlePanel.
        this.m_Panels = new Dictionary<CurrencyType, HudPanel>()
        {
            { CurrencyType.Energy, m_EnergyPanel },
            { CurrencyType.Hard, m_HardPanel },
            { CurrencyType.Soft, m_SoftPanel },
            { CurrencyType.Real, m_BundlePanel }
        };

        // Real has no effect of its own and plays the hard-currency effect.
        this.m_Fx = new Dictionary<CurrencyType, UiEffect>()
        {
            { CurrencyType.Energy, m_FxEnergy },
            { CurrencyType.Hard, m_FxHard },
            { CurrencyType.Soft, m_FxSoft },
            { CurrencyType.Real, m_FxHard }
        };
    }

    public void InitialiseAsFighter(CurrencyType type)
    {
        InitialiseTabs();
        Initialise(type);
    }

    public void InitialiseAsUser()
    {
        // User mode drops the Soft, Real and Energy tabs, leaving only Hard. It also hides the top
        // bar's energy and soft fields.
        InitialiseTabs(CurrencyType.Soft, CurrencyType.Real, CurrencyType.Energy);
        Initialise(CurrencyType.Hard);

        m_TopBar.Root.FindRect("Energy").SetActive(false);
        m_TopBar.Root.FindRect("Currency/Soft").SetActive(false);

        var hardRect = m_TopBar.Root.FindRect("Currency/Hard");
        hardRect.AnchorTo(null, 0.5f);
    }

    private void InitialiseTabs(params CurrencyType[] excludes)
    {
        var excludeList = excludes.ToList();

        // For example, excluding Soft, Real and Energy from TabOrder leaves just Hard; with no
        // excludes, all four tabs remain.
        var tabs = TabOrder.FindAll(c => !excludeList.Contains(c));
        var bundles = tabs.Extract(t => CurrencyProduct.Tab(t));
        m_TabPanel.Populate(bundles, TransitionDirection.None, null);
    }

    private void Initialise(CurrencyType type)
    {
        // Every panel is hidden first, so only the panel that SwitchPanel turns on is visible.
        foreach (var panel in m_Panels.Values)
        {
            panel.Toggle(false);
        }

        if (type == CurrencyType.Real)
        {
            PopulateBundles();
        }
        else
        {
            PopulateCurrency(type);
        }
    }

    private void PopulateCurrency(CurrencyType type)
    {
        var currency = Singleton<Data>.Instance.Stock.Currency;
        // Keeps the products that are not bundles and that match the requested type.
        currency = currency.FindAll(c => !c.IsBundle);
        currency = currency.FindAll(c => c.IsType(type));

        SwitchPanel(m_Panels[type], currency);
        UpdateTitle(type);

        // Tab ids are the enum names in lower case; for example, Hard becomes "hard".
        // OnTabSelected parses them back ignoring case.
        m_TabPanel.SetSelected(type.ToString().ToLower());
    }

    private void PopulateBundles()
    {
        var currency = Singleton<Data>.Instance.Stock.Currency;
        currency = currency.FindAll(c => c.IsBundle);

        SwitchPanel(m_BundlePanel, currency);
        UpdateTitle(CurrencyType.Real);

        m_TabPanel.SetSelected(CurrencyType.Real.ToString().ToLower());
    }

    private void SwitchPanel(HudPanel panel, List<CurrencyProduct> products)
    {
        // Input stays off until the populate or show callback below turns it back on.
        ButtonManager.Instance.ToggleInput(false);

        if (m_CurrentPanel != null)
        {
            m_CurrentPanel.Transition(TransitionType.Exit, TransitionDirection.None);
            m_CurrentPanel.Toggle(false);
        }

        panel.Toggle(true);

        // When there are products, the panel is treated as a CurrencyTilePanel and filled. When
        // there are none, it is only shown. Both paths re-enable input when they complete.
        if (products.Count > 0)
        {
            var tilePanel = panel as CurrencyTilePanel;
            tilePanel.Populate(products, TransitionDirection.None, () =>
            {
                ButtonManager.Instance.ToggleInput(true);
            });

            tilePanel.SetTagRecursively(Tag);
        }
        else
        {
            panel.Show(TransitionDirection.None, () =>
            {
                ButtonManager.Instance.ToggleInput(true);
            });
        }

        // Remembered so the next switch can exit and hide this panel.
        m_CurrentPanel = panel;
    }

    private void UpdateTitle(CurrencyType type)
    {
        // For example, Hard gives the key "dialog-currency-hard".
        var key = string.Format("dialog-currency-{0}", type.ToString().ToLower());
        m_TopBar.SetTitle(key, "dialog-currency");
    }

    #region Callbacks

    private void OnRefillEnergy(int energyCost)
    {
        // The refill is paid in hard currency. The analytics call reads the missing energy before
        // IncreaseToMax changes it, and the top bar is refreshed after the balance is spent.
        if (GameState.User.Hard.Current >= energyCost)
        {
            MMAFAnalytics.Instance.PurchaseEnergy(energyCost, GameState.Fighter.Energy.Missing);

            GameState.Fighter.Energy.IncreaseToMax();

            GameState.Fighter.State.StartEnergy();
            GameState.User.Hard.Use(energyCost);
            m_TopBar.UpdateFields();

            m_Fx[CurrencyType.Energy].Play();
            m_EnergyPanel.PlayFxEnergy();
        }
        else
        {
            var str = CurrencyType.Energy.ToLocalisedString();
            // When the player cannot afford the refill, PopulateCurrency is handed to the
            // not-enough-funds dialog as its callback.
            Dialogger.Instance.NotEnoughFunds(str, CurrencyType.Hard, PopulateCurrency);
        }
    }

    private void OnTabSelected(TabTile tile)
    {
        // Clicking the tab that is already selected does nothing.
        if (m_TabPanel.SelectedId != tile.Id)
        {
            var type = tile.Item.Id.ParseEnum<CurrencyType>(bIgnoreCase: true);

            if (type != CurrencyType.Real)
            {
                PopulateCurrency(type);
            }
            else
            {
                PopulateBundles();
            }
        }
    }

    private void OnPackSelected(CurrencyTile tile)
    {
        var pack = tile.Item;

        // Real-money packs go through billing. Input is off during the purchase and is turned back
        // on in the callback whether or not the purchase succeeded. The pack is granted and the
        // effects are played only on success.
        if (pack.Cost.Type == CurrencyType.Real)
        {
            if (Billing.Instance.Enabled)
            {
                ButtonManager.Instance.ToggleInput(false);

                pack.PurchaseIap(success =>
                    {
                        if (success)
                        {
                            pack.Purchase();
                            TriggerFxPurchase(tile);

                            m_TopBar.UpdateFields();
                        }

                        Debug.Log("Purchase complete: success was: " + success + "\n");

                        ButtonManager.Instance.ToggleInput(true);
                    });
            }
            else
            {
                // With billing disabled, a confirm dialog shows a fixed message instead.
                var dialog = Dialogger.Instance.Confirm();
                dialog.SetText("Products currently not available");
            }
        }
        else if (pack.CanPurchase())
        {
            pack.Purchase();
            TriggerFxPurchase(tile);

            m_TopBar.UpdateFields();
        }
        else
        {
            // When the player cannot afford the pack, the not-enough-funds dialog is told the
            // pack's cost type and can reopen that currency through PopulateCurrency.
            Dialogger.Instance.NotEnoughFunds(pack.Name, pack.Cost.Type, PopulateCurrency);
        }
    }

    private void TriggerFxPurchase(CurrencyTile tile)
    {
        // One effect is played per reward, chosen by the reward's currency type. Stop comes before
        // Play so that an effect still running restarts.
        for (int i = 0; i < tile.Item.Count; ++i)
        {
            var fx = m_Fx[tile.Item.GetReward(i).A];
            fx.Stop();
            fx.Play();
        }

        tile.PlayFxPurchase();
    }

    #endregion
}
