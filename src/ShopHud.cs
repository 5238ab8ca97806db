/*
 * Runs the shop screen: a tab bar of offers, stock departments, basket and owned items, plus three
 * panels (adverts, product browser, basket) that share one CustomiseState built from the fighter's
 * customisation. Selecting a variant equips it into that state and re-dresses the preview fighter.
 * A purchase spends currency and saves to the server. Only the exit transition writes the state
 * back to the fighter, updates sponsors, captures a mugshot and saves. GoToOwned, set elsewhere,
 * makes the screen open on the owned tab and leave to the fighter profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class ShopHud : PanelController
{
	private const string OffersId = "offers";
	private const string BasketId = "basket";
	private const string OwnedId = "owned";
	[SerializeField] private UiEffect m_FxOwnedAdd;
	/// <summary>
	/// When set before the screen begins, BeginScreen opens the owned view; LeaveScreen clears it
	/// after going to the fighter profile.
	/// </summary>
	public static bool GoToOwned = false;
	private AdvertPanel m_SplashPanel;
	private ShopBrowsePanel m_BrowsePanel;
	private BasketPanel m_BasketPanel;
	private TabPanel m_TabPanel;
	private ShopFighterController m_Fighter;
	private CustomiseState m_State;
	protected override List<string> FighterNames
	{
		get
		{
			// The shop preview uses a single fighter.
			return new List<string>{"Man"};
		}
	}
	private BrowseProductPanel CurrentBrowsePanel
	{
		// Null whenever the current panel is not a BrowseProductPanel.
		get { return m_CurrentPanel as BrowseProductPanel; }
	}
	protected override void Awake()
	{
		base.Awake();
		m_Fighter = m_FighterController as ShopFighterController;
		// Edits go to this state and reach the fighter's customisation only in SaveFighter.
		m_State = new CustomiseState(GameState.Fighter.Customisation);
		// Panel indices follow the controller's panel order: 0 adverts, 1 browser, 2 basket.
		m_SplashPanel = GetPanelAtIndexAs<AdvertPanel>(0);
		m_SplashPanel.Selected += OnAdvertSelected;
		m_BrowsePanel = GetPanelAtIndexAs<ShopBrowsePanel>(1);
		m_BrowsePanel.VariantSelected += OnVariantSelected;
		m_BrowsePanel.VariantPurchase += OnVariantPurchase;
		m_BrowsePanel.UnequipItem += OnUnequipItem;
		m_BrowsePanel.Initialise(m_State);
		m_BasketPanel = GetPanelAtIndexAs<BasketPanel>(2);
		m_BasketPanel.VariantSelected += OnVariantSelected;
		m_BasketPanel.VariantPurchase += OnVariantPurchase;	
		m_BasketPanel.Initialise(m_State);
		m_TabPanel = GetComponentInChildren<TabPanel>();
		m_TabPanel.Selected += OnTabSelected;
	}
	protected override void Start()
	{
		base.Start();
		SceneManager.Instance.Environment.ToggleAllPlebs(false);
		MMAFAnalytics.Instance.StoreVisit();
		// Once the screen is ready, the store tutorial plays and its onboarding ids are removed.
		BeginScreen(true, () => 
        {
			Dialogger.Instance.TutorialStandalone(TutorialArea.Store);
			GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.Store);
		});
	}
	protected override void BeginScreen(bool enableInput = true, Action callback = null)
	{
		List<GameData> tabs = GetTabs();
		int index = 0;
		// The owned tab is last in GetTabs, so Count - 1 selects it; the browser is preset to the
		// first owned department's last sub-department.
		if(GoToOwned)
		{
			index = tabs.Count - 1;
			ProductViewMode viewMode = ProductViewMode.Owned;
			Department department = Data.Instance.Stock.GetDepartments(viewMode)[0];
			SubDepartment subDepartment = department.GetLastSubDepartment();
			m_BrowsePanel.Initialise(department, subDepartment, viewMode);
			m_CurrentPanel = m_BrowsePanel;
		}
		// This waits for three completions (the base screen, tab population and fighter refresh)
		// and only then re-enables input and invokes the callback.
		Task task = new Task(3, () => 
		{
			MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
			callback.AttemptInvoke();
		});
		base.BeginScreen(false, task.Increment);
		m_TabPanel.Populate(tabs, TransitionDirection.Forward, task.Increment);
		m_TabPanel.SetSelected(tabs[index].Id);
		RefreshEquippedItems();
		RefreshFighter(task.Increment);
	}
	protected override void GoToPrevious()
	{
		LeaveScreen();
	}
	protected override void LeaveScreen()
	{
		// Entered through the owned flow, the screen goes forward to the fighter profile and
		// clears the flag; otherwise it goes back to the gym.
		if(GoToOwned)
		{
			this.ToScreen<FighterProfileHud>(true, TransitionDirection.Forward);
			GoToOwned = false;
		}
		else
		{
			this.ToScreen<GymHud>(true, TransitionDirection.Backward);
		}
	}
	public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
	{
		// The callback fires once both the base transition and the tab bar transition have
		// completed.
		Task task = new Task(2, callback);
		base.Transition(type, direction, task.Increment);
		m_TabPanel.Transition(type, direction, task.Increment);
		// Exiting commits the edited state, and this is skipped when there is no fighter.
		if(type == TransitionType.Exit && GameState.Fighter != null)
		{
			SaveFighter();
		}
	}
	private void SaveFighter()
	{
		List<BrowseableVariant> equipped = m_State.GetCurrentItems(true);
		// The skin variant is looked up on the base skin product by the chosen skin colour's id.
		BrowseableVariant skin = m_State.BaseSkin.GetVariant(m_State.SkinColour.Id);
        List<EquipmentLayer> layers = m_State.GetCurrentItems().Extract(v => v.Equipment.Layer);
        GameState.Fighter.Customisation.SetNewItems(equipped, layers);
        GameState.Fighter.Customisation.SetSkin(skin);
		// Sponsors are re-evaluated against the new customisation before the mugshot and the save.
		SponsorTracker tracker = new SponsorTracker();
		tracker.Initialise(customisation : GameState.Fighter.Customisation);
		Data.Instance.Sponsor.UpdateActive(tracker);
		SceneManager.Instance.Environment.ToggleAllPlebs(true);
		Screenshotter.Instance.CaptureMugshot();
		GameState.SaveToServer();
	}
	private void RefreshEquippedItems()
	{
		List<BrowseableVariant> equipped = m_State.GetCurrentItems(false);
		// The basket tab's label shows the number of current items left after FilterOutBundles.
		equipped = equipped.FilterOutBundles();
		m_TabPanel.SetLabelCount(BasketId, equipped.Count);
		// Highlights apply only while a product browser is the current panel.
		if(m_CurrentPanel is BrowseProductPanel)
		{
			List<BrowseableVariant> highlighted = m_State.GetCurrentItems();
			CurrentBrowsePanel.RefreshHighlighted(highlighted);
		}
	}
	private void RefreshFighter(Action callback)
	{
		m_Fighter.SetEquipment(m_State, callback);
	}
	public void OnBtnScreenshot(Interaction eventData)
	{
		Screenshotter.Instance.OnBtnScreenshot(eventData, m_TopBar.UpdateFields, PopupToast);
	}
	private void GoToBrowseProduct(Department department, SubDepartment subDepartment, ProductViewMode viewMode)
	{
		// An advert supplies only the sub-department, so its department is looked up and that
		// department's tab is selected.
		if(department == null)
		{
			department = Data.Instance.Stock.FindDepartment(subDepartment);
			m_TabPanel.SetSelected(department.Id);
		}
		else if(subDepartment == null)
		{
			// Owned views start at the department's last sub-department, and other views start at
			// its first.
			if(viewMode == ProductViewMode.Owned)
			{
				subDepartment = department.GetLastSubDepartment();
			}
			else
			{
				subDepartment = department.GetFirstSubDepartment();
			}
		}
		m_BrowsePanel.Initialise(department, subDepartment, viewMode);
        JumpToPanel(m_BrowsePanel);
	}
	private void OnTabSelected(TabTile tile)
	{
		// Re-selecting the active tab does nothing.
		if(m_TabPanel.SelectedId != tile.Id)
		{
			if(tile.Id == OffersId)
			{
				JumpToPanel(m_SplashPanel);
			}
			else if(tile.Id == BasketId)
			{
				JumpToPanel(m_BasketPanel);
			}
			else if(tile.Id == OwnedId)
			{
				ProductViewMode viewMode = ProductViewMode.Owned;
				// The owned tab browses the first department available in Owned mode.
				Department department = Data.Instance.Stock.GetDepartments(viewMode)[0];
				GoToBrowseProduct(department, null, viewMode);
			}
			else
			{
				Department department = Data.Instance.Stock.GetDepartment(tile.Id);
				GoToBrowseProduct(department, null, ProductViewMode.Both);
			}
			m_TabPanel.SetSelected(tile.Id);
		}
	}
	private void OnAdvertSelected(AdvertTile tile)
	{
		SubDepartment subDepartment = tile.Item as SubDepartment;
		CurrencyProduct currencyProduct = tile.Item as CurrencyProduct;
		// An advert links either to a sub-department to browse or to a currency product, which
		// opens the currency dialog for its main currency type.
		if(subDepartment != null)
		{
			GoToBrowseProduct(null, subDepartment, ProductViewMode.Both);
		}
		else if(currencyProduct != null)
		{
			CurrencyType currency = currencyProduct.GetMainType();
			m_TopBar.ShowCurrencyDialog(currency);
		}
	}
	private void OnVariantPurchase(BrowseableVariant variant)
	{
		if(variant.Variation.CanAfford())
		{
			MMAFAnalytics.Instance.ItemPurchase(variant);
			variant.Variation.Purchase();
			// A bundle also grants ownership of each item it contains.
			if(variant.IsBundle)
			{
				foreach(BrowseableVariant bundleVariant in variant.Bundle.Contents)
				{
					GameState.Fighter.Inventory.OwnEquipment(bundleVariant.Id);
				}
			}
			m_TopBar.UpdateFields();
			// The current browse panel is refreshed and plays its effect to show the new
			// ownership.
			CurrentBrowsePanel.RefreshDisplay();
			CurrentBrowsePanel.RefreshProductInfo();
			CurrentBrowsePanel.PlayFxPurchase();
			m_FxOwnedAdd.Play();
			GameState.SaveToServer();
		}
		else
		{
			// When funds are short, the dialog can open the currency dialog for the missing
			// currency type, which refreshes the browser afterwards.
			Dialogger.Instance.NotEnoughFunds(variant, (CurrencyType t) =>
			{
				m_TopBar.ShowCurrencyDialog(t, CurrentBrowsePanel.RefreshDisplay);
			});
		}
	}
	private void OnVariantSelected(BrowseableVariant variant, Action callback)
	{
		CurrentBrowsePanel.SetCurrentVariant(variant);
		CurrentBrowsePanel.RefreshProductInfo();
		AttemptEquipItem(variant, callback);
	}
	private void AttemptEquipItem(BrowseableVariant variant, Action callback)
	{
		// A bundle equips each variant it contains, and the bundle variant itself is passed on for
		// the fighter's animation.
		if(variant != null && variant.IsBundle)
		{
			foreach(BrowseableVariant bundleVariant in variant.Bundle.Contents)
			{
				m_State.EquipItem(bundleVariant);
			}
			OnEquipItem(variant, callback);
		}
		else if(variant != null)
		{
			m_State.EquipItem(variant);
			OnEquipItem(variant, callback);
		}
	}
	private void OnEquipItem(BrowseableVariant variant, Action callback)
	{
		m_Fighter.PlayAnimationFor(variant);
		OnEquipmentChanged(callback);
	}
	private void OnUnequipItem(BrowseableProduct product, Action callback)
	{
		// The current variant and the info panel are cleared first, then the state is updated by
		// product kind.
		CurrentBrowsePanel.SetCurrentVariant(null);
		CurrentBrowsePanel.RefreshProductInfo();
		if(product != null)
		{
			EquipmentProduct equipProduct = product as EquipmentProduct;
			EquipmentBundle bundle = product as EquipmentBundle;
			if(equipProduct != null)
			{
				m_State.UnequipItem(equipProduct.Layer);
			}
			else if(bundle != null)
			{
				// Forced layers cannot be left empty, so the saved item for that layer is put back
				// instead of unequipping it.
				CustomiseState customisation = GameState.Fighter.Customisation;
				foreach(BrowseableVariant bundleVariant in bundle.Contents)
				{
					EquipmentLayer layer = bundleVariant.Equipment.Layer;
					if(FighterEquipper.ForcedLayers.Contains(layer))
					{
						m_State.EquipItem(customisation.GetCurrentItem(layer));
					}
					else
					{
                    m_State.UnequipItem(bundleVariant.Equipment.Layer);
					}
                }
			}
		}
		// This also runs for a null product, so the callback still fires.
		OnEquipmentChanged(callback);
	}
	private void OnEquipmentChanged(Action callback)
	{
		RefreshEquippedItems();
		RefreshFighter(callback);
	}
	private static List<GameData> GetTabs()
	{
		// Tab order is offers, each department, basket, owned; BeginScreen relies on owned being
		// last.
		List<Department> departments = Data.Instance.Stock.GetDepartments();
		List<GameData> tabs = departments.Extract<GameData>(d => d);
		tabs.Insert(0, TabFactory.Standard(OffersId));
		tabs.Add(TabFactory.Shop(BasketId));
		tabs.Add(TabFactory.Shop(OwnedId));
        return tabs;
    }
}
