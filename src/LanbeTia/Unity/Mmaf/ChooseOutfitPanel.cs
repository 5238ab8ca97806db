/*
 * Lets the player pick a starting top and bottoms and their colours. Unlike hair, these layers are
 * treated as always worn: PopulatePanel and OnEquipmentSelected read the current item with no null
 * check, and tapping the product already worn only refreshes the info panel. Tile taps and colour
 * picks both go through OnEquipmentSelected, which equips the new variant, plays its animation and
 * updates the fighter's equipment. m_CurrentPanel records which panel colour picks should
 * highlight.
 */
namespace LanbeTia.Unity.Mmaf {

	// Libraries.
	using System;
	using UnityEngine;
	using System.Collections.Generic;

	// Object representing a panel in the HUD where the player can choose to change
	// their outfit appearance.
	public class ChooseOutfitPanel : FighterCreationPanel {

		/* MEMBERS */

		private CreationProductPanel m_BottomsPanel;
		private CreationProductPanel m_TopsPanel;
		private CreationProductPanel m_CurrentPanel;
		private VariationInfoPanel   m_InfoPanel;
		
		/* INTERFACE */

		public CreationProductPanel TopsPanel {
			get { return this.m_TopsPanel; }
		}
		
		public CreationProductPanel BottomsPanel {
			get { return this.m_BottomsPanel; }
		}
		
		public VariationInfoPanel InfoPanel {
			get { return this.m_InfoPanel; }
		}

		/* INTERFACE (UNITY) */

		protected override void Awake() {
			base.Awake();
			this.m_BottomsPanel = base.transform.FindComponent<CreationProductPanel>("SelectionPanel/BottomsPanel");
			this.m_TopsPanel = base.transform.FindComponent<CreationProductPanel>("SelectionPanel/TopsPanel");
			this.m_InfoPanel = base.GetComponentInChildren<VariationInfoPanel>();
			this.m_InfoPanel.VariantSelected += this.OnColourSelected;
			this.m_BottomsPanel.Selected += this.OnBottomsSelected;
			this.m_TopsPanel.Selected += this.OnTopsSelected;
			// Show sets this to the tops panel again, so this value only holds until the first
			// Show.
			this.m_CurrentPanel = this.m_BottomsPanel;
		}
		
		/* METHODS */
		
		// Method used to show the panel.
		public override void Show(TransitionDirection direction, Action callback) {
			// Three increments: base.Show and one for each of the two PopulatePanel calls.
			Task task = new Task(3, callback);
			base.Show(direction, task.Increment);
			this.PopulatePanel(this.m_TopsPanel, EquipmentLayer.TorsoInner, direction, task.Increment);
			this.PopulatePanel(this.m_BottomsPanel, EquipmentLayer.LegInner, direction, task.Increment);
			EquippableVariant top = this.m_State.GetCurrentItem(EquipmentLayer.TorsoInner);
			this.m_InfoPanel.Initialise(top, ProductViewMode.Both);
			// The info panel now shows the top, so colour picks made before any tile tap are
			// marked on the tops panel.
			this.m_CurrentPanel = this.m_TopsPanel;
			this.m_Fighter.ResetAnimation();
		}
		
		// Method called to populate this panel.
		private void PopulatePanel(CreationProductPanel panel, EquipmentLayer layer, TransitionDirection direction, Action callback) {
			List<EquipmentProduct> startingEquipment = Singleton<Data>.Instance.Stock.StartingEquipment;
			List<EquipmentProduct> tops = startingEquipment.FindAll(eq => eq.Layer == layer);
			panel.Populate(tops, direction, callback);
			// The state must already hold an item on this layer, because the current item is read
			// here without a null check.
			panel.SetSelected(this.m_State.GetCurrentItem(layer).Product.Id);
			// Every tile is shown unlocked, whatever lock state Populate gave it.
			panel.Tiles.ForEach(t => t.ToggleLocked(false));
		}

		// Method called when a selectable wearable tile is selected.
		private void OnBottomsSelected(CreationProductTile tile) {
			this.OnProductSelected(tile.Item, m_BottomsPanel);
		}

		// Method called when a selectable wearable tile is selected.
		private void OnTopsSelected(CreationProductTile tile) {
			this.OnProductSelected(tile.Item, m_TopsPanel);
		}

		// Method called when a product is selected.
		private void OnProductSelected(EquippableProduct product, CreationProductPanel panel) {
			// Input stays off until UpdateEquipment calls back at the end of OnEquipmentSelected.
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			this.OnEquipmentSelected(product, panel, () => {
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
			}, null);
		}
		
		// Method called when a colour is selected.
		private void OnColourSelected(EquippableVariant variant, Action callback) {
			// Passing the variation forces a re-equip in the picked colour, even when that product
			// is already worn.
			this.OnEquipmentSelected(variant.Product, this.m_CurrentPanel, callback, variant.Variation);
		}
		
		// Method called when a some equipment is selected.
		private void OnEquipmentSelected(EquippableProduct product, CreationProductPanel panel, Action callback, EquippableVariation variation = null) {
			EquipmentProduct equipment = product as EquipmentProduct;
			EquippableVariant wearable = this.m_State.GetCurrentItem(equipment.Layer);
			// Equip when a different product was tapped or a colour was picked. Example: with top
			// A worn, tapping B equips B's default variant, picking a colour of A re-equips A in
			// that colour, and tapping A again keeps A and only refreshes the info panel.
			if (wearable.Product.Id != product.Id ||  variation != null) {
				panel.SetSelected(equipment.Id);
				EquippableVariant newWearable = equipment.GetVariant();
				if (variation != null) {
					newWearable = equipment.GetVariant(variation.Id);
				}
				this.m_InfoPanel.Initialise(newWearable, ProductViewMode.Both);
				this.m_State.EquipItem(newWearable);
				this.m_Fighter.PlayAnimationFor(newWearable);
			} else {
				this.m_InfoPanel.Initialise(wearable, ProductViewMode.Both);
			}
			this.m_CurrentPanel = panel;
			// This runs in both branches, so the caller's callback is always passed on.
			this.UpdateEquipment(callback);
		}
	}
}
