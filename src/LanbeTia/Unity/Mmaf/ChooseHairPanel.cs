/*
 * Lets the player pick starting hair and beard styles and their colours. Both are optional:
 * nothing may be worn on either layer, and tapping the item that is already worn takes it off.
 * Tile taps and colour picks all go through OnEquipmentSelected, which equips or unequips the item
 * in m_State, refreshes the info panel and then updates the fighter's equipment. m_CurrentPanel
 * remembers which panel was used last, so that a later colour pick highlights its tile there.
 */
namespace LanbeTia.Unity.Mmaf {

	// Libraries.
	using System;
	using UnityEngine;
	using System.Collections.Generic;

	// Object representing a panel in the HUD where the player can choose to change
	// their hair appearance.
	public class ChooseHairPanel : FighterCreationPanel {

		/* MEMBERS */

		private CreationProductPanel m_BeardPanel;
		private CreationProductPanel m_HairPanel;
		private CreationProductPanel m_CurrentPanel;
		private VariationInfoPanel   m_InfoPanel;
		
		/* INTERFACE */

		public CreationProductPanel HairPanel {
			get { return this.m_HairPanel; }
		}
		
		public CreationProductPanel BeardPanel {
			get { return this.m_BeardPanel; }
		}
		
		public VariationInfoPanel InfoPanel {
			get { return this.m_InfoPanel; }
		}

		/* INTERFACE (UNITY) */

		protected override void Awake() {
			base.Awake();
			this.m_BeardPanel = base.transform.FindComponent<CreationProductPanel>("SelectionPanel/BeardPanel");
			this.m_BeardPanel.Selected += this.OnBeardSelected;
			this.m_HairPanel = base.transform.FindComponent<CreationProductPanel>("SelectionPanel/HairPanel");
			this.m_HairPanel.Selected += this.OnHairSelected;
			this.m_InfoPanel = base.GetComponentInChildren<VariationInfoPanel>();
			this.m_InfoPanel.VariantSelected += this.OnColourSelected;
			// Until a tile is tapped, colour picks mark their selection on the hair panel,
			// matching Show, which fills the info panel with the current hair.
			this.m_CurrentPanel = this.m_HairPanel;
		}
		
		/* METHODS */
		
		// Method used to show the panel.
		public override void Show(TransitionDirection direction, Action callback) {
			// Three increments: base.Show and one for each of the two PopulatePanel calls.
			Task task = new Task(3, callback);
			base.Show(direction, task.Increment);
			this.PopulatePanel(this.m_BeardPanel, EquipmentLayer.Beard, direction, task.Increment);
			this.PopulatePanel(this.m_HairPanel, EquipmentLayer.Hair, direction, task.Increment);

			// This is null when no hair is worn, which is the same value passed to the info panel
			// when an item is unequipped.
			EquippableVariant wearable = this.m_State.GetCurrentItem(EquipmentLayer.Hair);
			this.m_InfoPanel.Initialise(wearable, ProductViewMode.Both);
			this.m_Fighter.ResetAnimation();
		}
		
		// Method called to populate this panel.
		private void PopulatePanel(CreationProductPanel panel, EquipmentLayer layer, TransitionDirection direction, Action callback) {
			List<EquipmentProduct> startingEquipment = Singleton<Data>.Instance.Stock.StartingEquipment;
			// Only starting equipment on the requested layer is offered, so the same method serves
			// both the beard panel and the hair panel.
			List<EquipmentProduct> haircuts = startingEquipment.FindAll(eq => eq.Layer == layer);
			panel.Populate(haircuts, direction, callback);
			// The null check is needed because hair and beard can both be empty; in that case no
			// tile is selected.
			if (this.m_State.GetCurrentItem(layer) != null) {
				panel.SetSelected(this.m_State.GetCurrentItem(layer).Product.Id);
			}
			// Every tile is shown unlocked, whatever lock state Populate gave it.
			panel.Tiles.ForEach(t => t.ToggleLocked(false));
		}

		// Method called when a selectable wearable tile is selected.
		private void OnBeardSelected(CreationProductTile tile) {
			// Input stays off until UpdateEquipment calls back at the end of OnEquipmentSelected.
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			this.OnEquipmentSelected(tile.Item, this.m_BeardPanel, () => {
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
			}, null);
		}

		// Method called when a selectable wearable tile is selected.
		private void OnHairSelected(CreationProductTile tile) {
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			this.OnEquipmentSelected(tile.Item, this.m_HairPanel, () => {
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
			}, null);
		}

		// Method called when a colour is selected.
		private void OnColourSelected(EquippableVariant variant, Action callback) {
			// Passing the variation makes OnEquipmentSelected equip the product in that colour,
			// even when that product is already worn.
			this.OnEquipmentSelected(variant.Product, this.m_CurrentPanel, callback, variant.Variation);
		}
		
		// Method called when a some equipment is selected.
		private void OnEquipmentSelected(EquippableProduct item, CreationProductPanel panel, Action callback, EquippableVariation variation = null) {
			// The item must be an EquipmentProduct, because its Layer is needed to find what is
			// currently worn.
			EquipmentProduct equipment = item as EquipmentProduct;
			EquippableVariant currentWearable = this.m_State.GetCurrentItem(equipment.Layer);
			EquippableVariant newWearable = equipment.GetVariant();
			if (variation != null) {
				newWearable = equipment.GetVariant(variation.Id);
			}
			// Equip when nothing is worn, when a different product was tapped, or when a colour
			// was picked. Example: with hair A worn, tapping B equips B's default variant, picking
			// a colour of A re-equips A in that colour, and tapping A again takes it off.
			if (currentWearable == null || currentWearable.Product.Id != item.Id || variation != null) {
				panel.SetSelected(equipment.Id);
				this.m_InfoPanel.Initialise(newWearable, ProductViewMode.Both);
				this.m_Fighter.PlayAnimationFor(newWearable);
				this.m_State.EquipItem(newWearable);
			} else {
				panel.SetSelected(string.Empty);
				this.m_InfoPanel.Initialise(null, ProductViewMode.Both);
				this.m_State.UnequipItem(newWearable.Layer);
			}
			this.m_CurrentPanel = panel;
			// This runs in both branches, so the caller's callback is passed on whether the item
			// was equipped or removed.
			this.UpdateEquipment(callback);
		}
	}
}
