/*
 * Runs the shop screen. It wires an advert splash, an equipment browser, a basket, a nickname
 * browser and a department tab bar to one CustomiseState copied from the fighter's customisation.
 * It routes their tab, advert, purchase and equip events, and keeps the preview fighter dressed to
 * match. Entering the screen waits for three completions before re-enabling input and running
 * tutorial steps. The exit transition writes the state back to the fighter and saves to the
 * server. The static GoToOwned and GoToNames flags change both which department opens and where
 * leaving goes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class ShopHud : PanelController {
        /// <summary>
        /// These flags are read in BeginScreen and cleared in LeaveScreen. While either is set, the
        /// shop opens on the matching department and leaving goes to the fighter profile instead of
        /// the gym.
        /// </summary>
        public static bool GoToOwned;
        public static bool GoToNames;
        /// <summary>
        /// Set true in Awake; nothing here sets it back to false.
        /// </summary>
        public static bool BeenToShop = false;

        [SerializeField]
        private UiEffect m_FxPurchaseEquipment;
        [SerializeField]
        private UiEffect m_FxPurchaseNickname;
        [SerializeField]
        private UiEffect m_FxEquipNickname;

        private BrowseNicknamePanel m_NicknamePanel;
        private BrowseBasketPanel m_BasketPanel;
        private BrowseShopPanel m_BrowsePanel;
        private AdvertPanel m_SplashPanel;
        private TabPanel m_TabPanel;
        private ShopFighterController m_Fighter;
        /// <summary>
        /// Working copy of the customisation, shared by the browse and basket panels. Edits stay
        /// here until SaveFighter writes them back on exit.
        /// </summary>
        private CustomiseState m_State;

        protected override List<string> FighterNames {
            get { return new List<string>(){"Man"}; }
        }

        protected override bool AllowEnergyPopup {
            get { return false; }
        }

        /// <summary>
        /// Null when the current panel is not a product browser, such as the splash or nickname
        /// panel.
        /// </summary>
        private BrowseProductPanel CurrentBrowsePanel {
            get { return m_CurrentPanel as BrowseProductPanel; }
        }

      
        protected override void Awake() {
            base.Awake();
            m_Fighter = m_FighterController as ShopFighterController;
            m_State = new CustomiseState(GameState.Fighter.Customisation);

            // The indices fix which child panel is which: 0 is the splash, 1 the equipment
            // browser, 2 the basket and 3 the nicknames.
            m_SplashPanel = GetPanelAtIndexAs<AdvertPanel>(0);
            m_SplashPanel.Selected += OnAdvertSelected;

            m_BrowsePanel = GetPanelAtIndexAs<BrowseShopPanel>(1);
            m_BrowsePanel.VariantEquipped += OnVariantEquipped;
            m_BrowsePanel.VariantPurchase += OnVariantPurchase;
            // The browse and basket panels get the same state object, so an item equipped in one
            // shows as equipped in the other.
            m_BrowsePanel.SetState(m_State);

            m_BasketPanel = GetPanelAtIndexAs<BrowseBasketPanel>(2);
            m_BasketPanel.VariantEquipped += OnVariantEquipped;
            m_BasketPanel.VariantPurchase += OnVariantPurchase;
            m_BasketPanel.SetState(m_State);

            m_NicknamePanel = GetPanelAtIndexAs<BrowseNicknamePanel>(3);
            m_NicknamePanel.NicknameEquipped += OnNicknameEquipped;
            m_NicknamePanel.NicknamePurchase += OnNicknamePurchase;

            m_TabPanel = GetComponentInChildren<TabPanel>();
            m_TabPanel.Selected += OnTabSelected;

            BeenToShop = true;
        }

        public override void BeginHud() {
            base.BeginHud();
            MonoSingleton<SceneController>.Instance.Environment.ToggleAllPlebs(false);
            MMAFAnalytics.Instance.StoreVisit();

            // This callback runs only after all three dependencies counted in BeginScreen finish,
            // so tutorial hands appear after the tabs, the screen and the fighter are ready.
            BeginScreen(true, () => {
                TutorialStage stage = PrefabSingleton<TutorialManager>.Instance.GetStage();
                if (stage == TutorialStage.CareerReward) {
                    MMAFAnalytics.Instance.Tutorial("storeLoaded");
                    // In the career-reward stage the hand points at the second tab, and closing
                    // the hands deselects that tab again.
                    string id = m_TabPanel.Tiles[1].Id;
                    PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(() => {
                        m_TabPanel.DeselectTile();
                    }, true);
                    PrefabSingleton<TutorialManager>.Instance.Hand("hand15", null, id);
                } else if (stage == TutorialStage.PurchaseEquipment) {
                    PrefabSingleton<TutorialManager>.Instance.Event();
                } else {
                    // Outside the two tutorial stages, the store's standalone tutorial runs and
                    // the store's onboarding ids are removed.
                    PrefabSingleton<TutorialManager>.Instance.Standalone(TutorialArea.Store);
                    GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.Store);
                }
            });
        }

        protected override void BeginScreen(bool enableInput = true, System.Action callback = null) {
            // Counts three completions (the base screen, the tab population and the fighter
            // refresh) before re-enabling input and invoking callback. Input stays off until then
            // because base.BeginScreen receives false.
            Task getDeps = new Task(3, () => {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                callback.AttemptInvoke();
            });

            base.BeginScreen(false, getDeps.Increment);

            List<Department> departments = Data.Instance.Stock.GetDepartments();
            m_TabPanel.Populate(departments, TransitionDirection.Forward, getDeps.Increment);

            // GoToOwned opens the browser on the department whose view mode is Owned. GoToNames
            // selects the first non-equipment department and makes the nickname panel current.
            if (GoToOwned) {
                Department department = departments.Find(d => d.ViewMode == ProductViewMode.Owned);
                m_BrowsePanel.Initialise(department);
                m_TabPanel.SetSelected(department);
                m_CurrentPanel = m_BrowsePanel;
            } else if (GoToNames) {
                    Department department = departments.Find(d => !d.IsEquipment);
                    m_TabPanel.SetSelected(department);
                    m_CurrentPanel = m_NicknamePanel;
            }

            // Both calls read m_CurrentPanel, so they must run after the flags above have chosen
            // it.
            RefreshEquippedItems();
            RefreshFighter(getDeps.Increment);
        }

        protected override void GoToPrevious() {
            // Back goes through LeaveScreen so the flags still decide the destination.
            LeaveScreen();
        }

        protected override void LeaveScreen() {
            if (GoToOwned || GoToNames) {
                ToScreen<FighterProfileHud>(true, TransitionDirection.Forward);
                // The flags are cleared once the screen is left, so the next visit opens normally.
                GoToOwned = false;
                GoToNames = false;

            } else {
                ToScreen<GymHud>(true, TransitionDirection.Backward);
            }
        }

        public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback) {
            // The callback fires only after both the screen transition and the tab bar transition
            // complete.
            Task wait = new Task(2, callback);
            base.Transition(type, direction, wait.Increment);
            m_TabPanel.Transition(type, direction, wait.Increment);

            // Saving starts with the exit transition and is skipped when there is no fighter.
            if (type == TransitionType.Exit && GameState.Fighter != null) {
                SaveFighter();
            }
        }

        protected override void OnShowNewPanelComplete() {
            RefreshFighter(base.OnShowNewPanelComplete);

            if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.CareerReward) {
                PrefabSingleton<TutorialManager>.Instance.Hand("hand16");
            }
        }

        private void SaveFighter() {
            List<EquippableVariant> items = m_State.GetCurrentItems(true);
            // The saved skin is the base skin product's variant whose id matches the chosen skin
            // colour.
            EquippableVariant skin = m_State.BaseSkin.GetVariant(m_State.SkinColour.Id);
            List<EquipmentLayer> layers = m_State.GetCurrentItems().Extract(v => v.Layer);

            GameState.Fighter.Customisation.SetNewItems(items, layers);
            GameState.Fighter.Customisation.SetSkin(skin);

            // Turns the plebs back on, undoing the switch-off in BeginHud, before the mugshot is
            // captured and the save is sent.
            MonoSingleton<SceneController>.Instance.Environment.ToggleAllPlebs(true);
            PrefabSingleton<Screenshotter>.Instance.CaptureMugshot();
            GameState.SaveToServer();
        }

        private void RefreshEquippedItems() {
            // Only product browsers highlight equipped products, so the splash and nickname panels
            // are skipped.
            if (m_CurrentPanel is BrowseProductPanel) {
                List<EquippableProduct> items = m_State.GetCurrentItems().Extract(v => v.Product);
                CurrentBrowsePanel.RefreshHighlighted(items);
            }
        }

        private void RefreshFighter(System.Action callback) {
            // The fighter is dressed from a filtered copy, so filtering never changes m_State
            // itself.
            CustomiseState state = GetFilteredEquipmentState();
            m_Fighter.SetEquipment(state, callback);
        }

        private CustomiseState GetFilteredEquipmentState() {
            CustomiseState state = new CustomiseState(m_State);

            // Filtering applies only while the equipment browser is current and its department is
            // content-filtered. Every layer the department does not use is unequipped on the copy.
            // When the inner leg layer is among them, default shorts are equipped first.
            if (m_BrowsePanel == m_CurrentPanel) {
                Department department = m_BrowsePanel.Department;
                if (department.IsContentFiltered) {
                    List<EquipmentLayer> unused = department.GetUnusedLayers();
                    if (unused.Contains(EquipmentLayer.LegInner)) {
                        state.EquipDefaultShorts();
                    }
                    unused.ForEach(l => state.UnequipItem(l));
                }
            }

            return state;
        }

        private void GoToBrowseProduct(Department department) {
            // Opens a department on its first sub-department.
            GoToBrowseProduct(department, department.GetFirstSubDepartment());
        }

        private void GoToBrowseProduct(SubDepartment subDepartment) {
            // Finds the department that owns the sub-department, which lets an advert open a
            // sub-department directly.
            GoToBrowseProduct(Data.Instance.Stock.FindDepartment(subDepartment), subDepartment);
        }

        private void GoToBrowseProduct(Department department, SubDepartment subDepartment) {
            // The tab is selected in both cases. Non-equipment departments switch to the nickname
            // panel without initialising anything.
            m_TabPanel.SetSelected(department.Id);
            if (department.IsEquipment) {
                m_BrowsePanel.Initialise(department, subDepartment);
                JumpToPanel(m_BrowsePanel);
            } else {
                JumpToPanel(m_NicknamePanel);
            }
        }

        public void OnBtnBasket(Interaction eventData) {
            // Deselects so no department tab stays highlighted while the basket is open.
            m_TabPanel.DeselectTile();
            JumpToPanel(m_BasketPanel);
        }

        private void OnAdvertSelected(AdvertTile tile) {
            SubDepartment subDepartment = tile.Item as SubDepartment;
            CurrencyProduct currencyProduct = tile.Item as CurrencyProduct;
            // An advert item is either a sub-department, which opens in the browser, or a currency
            // product, which opens the currency dialog for its main type. Any other item is
            // ignored.
            if (subDepartment != null) {
                GoToBrowseProduct(subDepartment);
            } else if (currencyProduct != null) {
                m_TopBar.ShowCurrencyDialog(currencyProduct.GetMainType());
            }
        }

        private void OnTabSelected(TabTile tile) {
            // Tapping the tab that is already selected does nothing, and no analytics are sent.
            if (m_TabPanel.SelectedId != tile.Id) {
                Department department = tile.Item as Department;
                MMAFAnalytics.Instance.DepartmentChange(department);

                GoToBrowseProduct(department);
            }
        }

        private void OnNicknamePurchase(NicknameProduct nickname) {
            // On success the nickname is bought, the effect plays, the panel is told and the
            // nickname is equipped straight away. Otherwise the not-enough-funds dialog opens.
            if (nickname.CanPurchase()) {
                nickname.Purchase();
                m_FxPurchaseNickname.Play();
                m_NicknamePanel.OnNicknamePurchased();
                m_NicknamePanel.EquipNickname(nickname);
                MMAFAnalytics.Instance.NicknamePurchase(nickname);
            } else {
                CanvasSingleton<Dialogger>.Instance.NotEnoughFunds(nickname, m_TopBar);
            }
        }

        private void OnNicknameEquipped(NicknameProduct nickname) {
            m_FxEquipNickname.Play();
            UpdateTopBar();
        }

        private void OnVariantPurchase(EquippableVariant variant) {
            // In the career-reward stage a purchase advances the tutorial to PurchaseEquipment and
            // does not save or log. In every other stage the purchase is saved to the server and
            // logged.
            if (variant.Variation.CanAfford()) {
                variant.Purchase();
                UpdateTopBar();
                CurrentBrowsePanel.OnProductPurchased();
                m_FxPurchaseEquipment.Play();

                if(PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.CareerReward) {
                    PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.PurchaseEquipment);
                } else {
                    GameState.SaveToServer();
                    MMAFAnalytics.Instance.EquipmentPurchase(variant);
                }
            } else {
                CanvasSingleton<Dialogger>.Instance.NotEnoughFunds(variant, m_TopBar);
            }
        }

        private void OnVariantEquipped(EquippableVariant variant, System.Action callback) {
            // A null variant still refreshes the highlights and the fighter, but plays no
            // animation and logs no preview.
            if (variant != null) {
                m_Fighter.PlayAnimationFor(variant);
                MMAFAnalytics.Instance.EquipmentPreview(variant);
            }
            OnEquipmentChanged(callback);
        }

        private void OnEquipmentChanged(System.Action callback) {
            RefreshEquippedItems();
            RefreshFighter(callback);
        }
    }
}
