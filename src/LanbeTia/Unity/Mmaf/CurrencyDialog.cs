/*
 * Runs the shop dialog for buying currency. A tab strip picks a currency type, and the dialog then
 * fills either the shared tile panel with matching products or the energy panel. Awake wires the
 * child panels' events. InitialiseAsFighter or InitialiseAsUser then picks the first tab and
 * clones the top bar, and Start hooks that top bar, so one of them has to run before Start. Tab
 * clicks, pack clicks and energy buttons return through handlers that check funds or billing,
 * apply the purchase, refresh the top bar and, during the CareerReward tutorial stage, steer the
 * tutorial hands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class CurrencyDialog : Dialog
    {
        /// <summary>
        /// Left-to-right order of the tabs; each entry becomes a tab whose id is the lowercased
        /// enum name, built by Tab.
        /// </summary>
        private static readonly List<CurrencyType> TabOrder = new List<CurrencyType>
        {
            CurrencyType.Hard, CurrencyType.Soft, CurrencyType.Real, CurrencyType.Energy
        };

        [SerializeField]
        private UiEffect m_FxEnergy;

        [SerializeField]
        private UiEffect m_FxHard;

        [SerializeField]
        private UiEffect m_FxSoft;

        [SerializeField]
        private GameObject m_FighterTopBar;

        [SerializeField]
        private GameObject m_UserTopBar;

        private Dictionary<CurrencyType, HudPanel> m_Panels;
        private HudPanel m_CurrentPanel;

        private CurrencyTilePanel m_TilePanel;
        private EnergyPanel m_EnergyPanel;
        private TabPanel m_TabPanel;
        private TopBar m_TopBar;

        /// <summary>
        /// Set only after a successful in-app purchase, and reported to analytics when the dialog
        /// closes.
        /// </summary>
        private bool m_Purchased;

        protected override void Awake()
        {
            base.Awake();

            m_TilePanel = GetComponentInChildren<CurrencyTilePanel>();
            m_EnergyPanel = GetComponentInChildren<EnergyPanel>();
            m_TabPanel = GetComponentInChildren<TabPanel>();

            m_TabPanel.Selected += OnTabSelected;
            m_EnergyPanel.RefillEnergy += OnRefillEnergy;
            m_EnergyPanel.FreeEnergy += OnFreeEnergy;
            m_TilePanel.Selected += OnPackSelected;

            // Hard, Soft and Real all map to the same tile panel, so switching between those tabs
            // reuses one transform and only repopulates it.
            m_Panels = new Dictionary<CurrencyType, HudPanel>
            {
                { CurrencyType.Energy, m_EnergyPanel },
                { CurrencyType.Hard, m_TilePanel },
                { CurrencyType.Soft, m_TilePanel },
                { CurrencyType.Real, m_TilePanel }
            };
        }

        protected override void Start()
        {
            base.Start();

            // m_TopBar is assigned only by InitialiseAsFighter or InitialiseAsUser, so one of
            // those has to be called before Start runs.
            m_TopBar.SideMenu += OnSideMenuPressed;
            m_TopBar.GoBack += Close;

            //inherit tag so that hands can be placed
            m_TopBar.SetTagRecursively(Tag);
            m_TopBar.ToggleEnergyPopout(false);
            m_TopBar.ToggleButtons(false);
            m_TopBar.DisableSideMenu();
            m_TopBar.UpdateFields();

            Singleton<MMAFAnalytics>.Instance.IapOpened();
            Singleton<MMAFAnalytics>.Instance.Tutorial("currencyDialogOpen:complete", false);
        }

        public event Action Logout = () => { };

        public override void Close()
        {
            Singleton<MMAFAnalytics>.Instance.IapClosed(m_Purchased);
            base.Close();
        }

        /// <summary>
        /// Opens on the given tab with every tab visible. Outside the Energy tab, once the tutorial
        /// is complete, the first pack from GetSalePacks(true) is offered in a separate sale
        /// dialog, and the top bar refreshes when that dialog closes.
        /// </summary>
        public void InitialiseAsFighter(CurrencyType type)
        {
            InitialiseTabs();
            Initialise(type);

            m_TopBar = Utilities.Clone<TopBar>(m_FighterTopBar, m_RectRoot);

            if (type != CurrencyType.Energy &&
                PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                var salePacks = Singleton<Data>.Instance.Stock.GetSalePacks(true);

                if (salePacks.Count > 0)
                {
                    var dialog = CanvasSingleton<Dialogger>.Instance.SalePackDialog();
                    dialog.Initialise(salePacks[0]);
                    dialog.Closing += m_TopBar.UpdateFields;
                }
            }
        }

        /// <summary>
        /// Opens on the Hard tab with the Energy tab button hidden and uses the user variant of the
        /// top bar.
        /// </summary>
        public void InitialiseAsUser()
        {
            InitialiseTabs(CurrencyType.Energy);
            Initialise(CurrencyType.Hard);

            m_TopBar = Utilities.Clone<TopBar>(m_UserTopBar, m_RectRoot);
            m_TopBar.SetAsUser();
        }

        private void InitialiseTabs(params CurrencyType[] excludes)
        {
            // Builds one GameData per entry of TabOrder through Tab, so tab ids match what
            // OnTabSelected parses and SetSelected receives.
            var tabs = TabOrder.Extract(t => Tab(t));
            m_TabPanel.Populate(tabs, TransitionDirection.None, () =>
            {
                // During CareerReward the tab highlight is cleared, and a hands-closed callback is
                // registered before hand19 is shown. That callback points hand20 at the first
                // currency tile.
                if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.CareerReward)
                {
                    m_TabPanel.DeselectTile();

                    PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(() =>
                    {
                        m_TabPanel.DeselectTile();
                        var id = m_TilePanel.Tiles[0].Id;
                        PrefabSingleton<TutorialManager>.Instance.Hand("hand20", null, id);
                    }, true);

                    PrefabSingleton<TutorialManager>.Instance.Hand("hand19");
                }
            });

            //hide buttons...they can't be inactive so we can't use populate
            var disabled = excludes.ToList().Extract(d => d.ToString().ToLower());
            disabled.ForEach(id => m_TabPanel.Find(id).ToggleButton(false));

            m_TabPanel.SetTagRecursively(Tag);
        }

        private void Initialise(CurrencyType type)
        {
            //disable all panels in case both use the same transform, then trying to transition an
            //already active tile panel will play currency and real at the same time
            foreach (var panel in m_Panels.Values)
            {
                panel.Toggle(false);
            }

            // Real shows bundles; every other type shows single-currency products for that type.
            if (type == CurrencyType.Real)
            {
                PopulateBundles();
            }
            else
            {
                PopulateCurrency(type);
            }
        }

        /// <summary>
        /// Lists the non-bundle products of the given type and shows them on that type's panel.
        /// Incentive packs are dropped until the review has been asked. The tutorial pack is taken
        /// out, so it appears only in the CareerReward case below.
        /// </summary>
        private void PopulateCurrency(CurrencyType type)
        {
            var currency = Singleton<Data>.Instance.Stock.Currency;

            currency = currency.FindAll(c => !c.IsBundle);
            currency = currency.FindAll(c => c.IsType(type));

            if (!GameState.User.FirstTime.Has(FirstTime.ReviewAsked))
            {
                currency.RemoveAll(c => c.IsIncentive);
            }

            // Find returns only the first tutorial product, so only that one is pulled out. When
            // none exists, tutorialHard is null and Remove changes nothing.
            var tutorialHard = currency.Find(c => c.IsTutorial);
            currency.Remove(tutorialHard);

            if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.CareerReward &&
                type == CurrencyType.Soft && tutorialHard != null)
            {
                // During CareerReward on the Soft tab, the tutorial pack is inserted ahead of the
                // other packs.
                currency.Insert(0, tutorialHard);
            }

            // Selecting the tab id here keeps the highlight in step when the tab change comes from
            // code, such as the not-enough-funds callback, and not from a click.
            SwitchPanel(m_Panels[type], currency);
            m_TabPanel.SetSelected(type.ToString().ToLower());
        }

        /// <summary>
        /// Lists every bundle product minus all packs returned by GetSalePacks(false). Then only
        /// the first pack of GetSalePacks(true) is put back, at the front, and only when its
        /// SalePriority is 1; with priority 2 it stays hidden from this list.
        /// </summary>
        private void PopulateBundles()
        {
            var stock = Singleton<Data>.Instance.Stock;

            var bundles = stock.Currency.FindAll(c => c.IsBundle);

            var sales = stock.GetSalePacks(false);
            sales.ForEach(s => bundles.Remove(s));

            var salesViewed = stock.GetSalePacks(true);
            if (salesViewed.Count > 0 && salesViewed[0].SalePriority == 1)
            {
                // The viewed sale is inserted ahead of the other bundles.
                bundles.Insert(0, salesViewed[0]);
            }

            SwitchPanel(m_TilePanel, bundles);
            m_TabPanel.SetSelected(CurrencyType.Real.ToString().ToLower());
        }

        /// <summary>
        /// Input stays off until the new panel's populate or show callback fires, so that callback
        /// is the only place it comes back on. Going from Hard to Soft exits and hides the tile
        /// panel, then re-activates and repopulates the same object.
        /// </summary>
        private void SwitchPanel(HudPanel panel, List<CurrencyProduct> products)
        {
            //prevent spam while switching
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            //panels _can_ use the same transform!, so only
            //activate new before the old is complete
            if (m_CurrentPanel != null)
            {
                m_CurrentPanel.Transition(TransitionType.Exit, TransitionDirection.None);
                m_CurrentPanel.Toggle(false);
            }

            panel.Toggle(true);
            // A non-empty list is filled through the tile panel's Populate; an empty list just
            // shows the panel, which is the path the Energy tab uses when it has no products.
            if (products.Count > 0)
            {
                //force pos to not be default when set active
                var tilePanel = panel as CurrencyTilePanel;
                tilePanel.Populate(products, TransitionDirection.None, () =>
                {
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                });

                tilePanel.SetTagRecursively(Tag);
            }
            else
            {
                panel.Show(TransitionDirection.None, () =>
                {
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                });
            }

            m_CurrentPanel = panel;
        }

        /// <summary>
        /// Only the Settings button is handled. Its primary button closes the settings dialog and
        /// this dialog, then raises Logout.
        /// </summary>
        private void OnSideMenuPressed(SideMenuBtn btn)
        {
            if (btn == SideMenuBtn.Settings)
            {
                var dialog = CanvasSingleton<Dialogger>.Instance.Settings();
                dialog.BtnPrimary += () =>
                {
                    dialog.Close();
                    Close();
                    Logout.AttemptInvoke();
                };
            }
        }

        /// <summary>
        /// energyCost is charged in hard currency. The analytics call comes before IncreaseToMax,
        /// so Missing still holds the amount being refilled. When funds are short, the
        /// not-enough-funds dialog can switch this dialog to the tab it returns.
        /// </summary>
        private void OnRefillEnergy(int energyCost)
        {
            if (GameState.User.Hard.Current >= energyCost)
            {
                Singleton<MMAFAnalytics>.Instance.PurchaseEnergy(energyCost, GameState.Fighter.Energy.Missing);

                //refill energy
                GameState.Fighter.Energy.IncreaseToMax();
                GameState.User.Hard.Use(energyCost);

                //update ui
                m_TopBar.UpdateFields();

                //play fx
                m_EnergyPanel.PlayFxEnergy();
            }
            else
            {
                var itemName = CurrencyType.Energy.ToLocalisedString();
                CanvasSingleton<Dialogger>.Instance.NotEnoughFunds(itemName, CurrencyType.Hard, t => PopulateCurrency(t));
            }
        }

        private void OnFreeEnergy()
        {
            // The popout flag is cleared before the free-currency flow starts, and the top bar
            // refreshes through the callback.
            IncentiveManager.UsedEnergyPopout = false;
            IncentiveManager.OnFreeCurrency(CurrencyType.Energy, m_TopBar.UpdateFields);
        }

        private void OnTabSelected(TabTile tile)
        {
            // Clicking the tab that is already selected does nothing; otherwise the tab id is
            // parsed back into its currency type.
            if (m_TabPanel.SelectedId != tile.Id)
            {
                var type = tile.Item.Id.ParseEnum<CurrencyType>(true);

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

        /// <summary>
        /// A real-money pack priced 0 is a free-currency offer for its main type, and any other
        /// real-money pack goes through billing. A game-currency pack is bought directly when
        /// affordable, otherwise the not-enough-funds dialog opens.
        /// </summary>
        private void OnPackSelected(CurrencyTile tile)
        {
            var item = tile.Item;

            if (item.Cost.Type == CurrencyType.Real)
            {
                if (item.Cost.Price == 0)
                {
                    var type = tile.Item.GetMainType();
                    IncentiveManager.OnFreeCurrency(type, m_TopBar.UpdateFields);
                }
                else
                {
                    OnIapPurchase(tile);
                }
            }
            else if (item.CanPurchase())
            {
                item.Purchase();

                //play fx
                TriggerFxPurchase(tile);

                //update ui
                m_TopBar.UpdateFields();

                // In the CareerReward stage, a handler is added to Closed that re-enables input,
                // logs the tutorial steps and shows hand21. Input is then blocked and the dialog
                // closes after 1.2 seconds.
                if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.CareerReward)
                {
                    Closed += () =>
                    {
                        PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                        Singleton<MMAFAnalytics>.Instance.Tutorial("currencyPurchase:complete", false);

                        PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(() =>
                        {
                            Singleton<MMAFAnalytics>.Instance.Tutorial("storeItemPurchase:complete", false);
                            PrefabSingleton<TutorialManager>.Instance.Event(false);
                        }, true);

                        PrefabSingleton<TutorialManager>.Instance.Hand("hand21");
                    };

                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                    this.WaitFor(1.2f, Close);
                }
            }
            else
            {
                CanvasSingleton<Dialogger>.Instance.NotEnoughFunds(item.Name, item.Cost.Type, t => PopulateCurrency(t));
            }
        }

        /// <summary>
        /// The purchase result arrives in a callback, and input comes back on whether or not it
        /// succeeded. On success the item is granted, and a sale pack is recorded before the bundle
        /// list is rebuilt.
        /// </summary>
        private void OnIapPurchase(CurrencyTile tile)
        {
            if (DependantSingleton<Billing>.Instance.Enabled)
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                DependantSingleton<Billing>.Instance.Purchase(tile.Item, success =>
                {
                    if (success)
                    {
                        tile.Item.Purchase();

                        //play fx
                        TriggerFxPurchase(tile);

                        //update ui
                        m_TopBar.UpdateFields();

                        m_Purchased = true;

                        if (tile.Item.IsSalePack)
                        {
                            GameState.User.FirstTime.BoughtSalePack(tile.Id);
                            PopulateBundles();
                        }

                        GameState.User.FirstTime.Finish(FirstTime.IapBought);
                    }

                    Debug.Log(string.Concat("Purchase complete: success was: ", success, "\n"));
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                });
            }
            else
            {
                var info = CanvasSingleton<Dialogger>.Instance.Info();
                info.SetText("In App Purchases are currently not available");
            }
        }

        private void TriggerFxPurchase(CurrencyTile tile)
        {
            tile.PlayFxPurchase();
        }

        /// <summary>
        /// Tab id is the lowercased enum name and the label is its localised name; other code
        /// relies on this id format to go from tab to type.
        /// </summary>
        private static GameData Tab(CurrencyType type)
        {
            return new GameData(type.ToString().ToLower(), type.ToLocalisedString(), typeof(CurrencyProduct));
        }
    }
}
