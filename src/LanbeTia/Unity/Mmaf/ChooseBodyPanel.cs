/*
 * Lets the player pick the fighter's body type, head type and skin colour, writing each choice
 * into m_State and refreshing the shown fighter. Awake finds three child panels and subscribes to
 * their selection events. Show fills the panels from stock data and the current state, then hands
 * off to OnBodyUpdated, which fills the head panel from the chosen body's heads. A body or head
 * pick that matches the current state is ignored; otherwise the state changes and button input
 * stays off until the equipment update calls back.
 */
namespace LanbeTia.Unity.Mmaf {

	// Libraries.
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	
	// Object representing a panel in the HUD where the player can choose to change
	// their body, head and skin appearance.
	public class ChooseBodyPanel : FighterCreationPanel {

		/* MEMBERS */

		private VariationInfoPanel m_SkinPanel;
		private HeadTypePanel m_HeadPanel;
		private BodyTypePanel m_BodyPanel;
		
		/* INTERFACE */

		public BodyTypePanel BodyPanel {
			get { return this.m_BodyPanel; }
		}

		public HeadTypePanel HeadPanel {
			get { return this.m_HeadPanel; }
		}

		public VariationInfoPanel InfoPanel {
			get { return this.m_SkinPanel; }
		}

		/* INTERFACE (UNITY) */

		protected override void Awake() {
			base.Awake();
			// Each of the three panels must exist among this object's children, because the event
			// subscriptions below use them without a null check.
			this.m_SkinPanel = base.GetComponentInChildren<VariationInfoPanel>();
			this.m_BodyPanel = base.GetComponentInChildren<BodyTypePanel>();
			this.m_HeadPanel = base.GetComponentInChildren<HeadTypePanel>();
			this.m_SkinPanel.VariantSelected += this.OnSkinSelected;
			this.m_BodyPanel.Selected += this.OnBodySelected;
			this.m_HeadPanel.Selected += this.OnHeadSelected;
		}
		
		/* METHODS */
		
		// Method used to show the panel.
		public override void Show(TransitionDirection direction, Action callback) {
			// The count of 3 matches the three places task.Increment is handed out: base.Show, the
			// body panel fill and OnBodyUpdated.
			Task task = new Task(3, callback);
			base.Show(direction, task.Increment);
			List<BodyType> supportedBodies = Singleton<Data>.Instance.Stock.Bodies;
			// The body is looked up in the stock list by the state's id, so the heads used next
			// come from stock data.
			BodyType body = supportedBodies.FindById(this.m_State.Body.Id);
			EquipmentColour skinColour = this.m_State.SkinColour.PrimaryColour;
			EquippableProduct allSkins = Singleton<Data>.Instance.Stock.GetAllSkins();
			// The state's skin colour must equal the primary colour of a variation in the full
			// skin product, or no variant can be found for the info panel.
			EquippableVariation skinVariation = allSkins.Variations.Find(s => s.PrimaryColour == skinColour);
			EquippableVariant skinVariant = allSkins.GetVariant(skinVariation.Id);
			this.m_SkinPanel.Initialise(skinVariant, ProductViewMode.Owned);
			this.m_BodyPanel.Populate(supportedBodies, direction, task.Increment);
			// SetSelected runs after Populate so that the tile for the current body already
			// exists.
			this.m_BodyPanel.SetSelected(this.m_State.Body.Id);
			this.m_Fighter.ResetAnimation();
			this.OnBodyUpdated(body, direction, task.Increment);
		}
		
		// Method called when the body for the fighter is updated.
		private void OnBodyUpdated(BodyType body, TransitionDirection direction, Action callback) {
			// Two increments: one for the head panel fill and one for the equipment update.
			Task task = new Task(2, callback);
			this.m_HeadPanel.Populate(body.Heads, direction, task.Increment);
			// After a body change, OnBodySelected has already put the new body's first head into
			// the state, so this id is always in the list just filled.
			this.m_HeadPanel.SetSelected(this.m_State.Head.Id);
			this.UpdateEquipment(task.Increment);
			this.m_Fighter.PlayAnimationFor(EquipmentLayer.TorsoInner);
		}
		
		// Method called when a skin colour is selected.
		private void OnSkinSelected(EquippableVariant variant, Action callback) {
			if (this.m_State.SkinColour.Id != variant.Id) {
				// The state takes the stock skin variant with the picked id, not the variant
				// object that was passed in. The callback is passed on only when the skin actually
				// changes.
				this.m_State.SetSkin(Singleton<Data>.Instance.Stock.GetSkinVariant(variant.Id));
				this.UpdateEquipment(callback);
				this.m_Fighter.PlayAnimationFor(EquipmentLayer.TorsoInner);
			}
		}

		// Method called when a body type is selected.
		private void OnBodySelected(BodyTypeTile tile) {
			if (this.m_State.Body.Id != tile.Id) {
				this.m_BodyPanel.SetSelected(tile.Id);
				this.m_State.Body = tile.Item;
				// This resets the head to the first one of the new body, so every body type needs
				// at least one head.
				this.m_State.Head = tile.Item.Heads[0];
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
				// TransitionDirection.None is used because the panel is already on screen. Input
				// comes back only when both the head fill and the equipment update have called
				// back.
				this.OnBodyUpdated(tile.Item, TransitionDirection.None, () => {
					PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
				});
			}
		}

		// Method called when a head type is selected.
		private void OnHeadSelected(HeadTypeTile tile) {
			if (this.m_State.Head.Id != tile.Id) {
				this.m_HeadPanel.SetSelected(tile.Id);
				this.m_State.Head = tile.Item;
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
				// The hair animation starts straight away and does not wait for the equipment
				// update.
				this.UpdateEquipment(() => {
					PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
				});
				this.m_Fighter.PlayAnimationFor(EquipmentLayer.Hair);
			}
		}
	}
}
