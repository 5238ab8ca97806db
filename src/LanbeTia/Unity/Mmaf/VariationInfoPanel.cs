/*
 * Shows an equippable product's name and a colour swatch for each of its listed variations, and
 * tracks the selected variation. Initialise hides the panel for a null variant. Otherwise it
 * stores the variant and view mode and runs RefreshDisplay, which chooses the variations by view
 * mode and reuses or rebuilds the swatch grid. Picking a different swatch raises VariantSelected
 * with the product's variant for it and disables input until the subscriber calls back. Subclasses
 * override OnVariationChanged to react after each refresh or selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class VariationInfoPanel : HudPanel {
        /// <summary>
        /// Subclasses add their own objects to this list so Toggle covers them too.
        /// </summary>
        protected List<GameObject> m_Objs;
        protected List<EquippableVariation> m_Variations;
        protected EquippableVariation m_Variation;
        protected EquippableProduct m_Product;
        protected ProductViewMode m_ViewMode;

        private ColourSwatchPanel m_ColourPanel;
        private RectTransform m_RectTitle;
        private Text m_TxtName;

        /// <summary>
        /// The empty default handler lets Invoke run when nothing has subscribed.
        /// </summary>
        public event VariantCallbackHandler VariantSelected = (arg0, arg1) => {};

        protected override void Awake() {
            base.Awake();
            RectTransform rectMain = m_Transform.FindRect("Main");
            m_Objs = new List<GameObject>() {rectMain.gameObject};

            m_ColourPanel = GetComponentInChildren<ColourSwatchPanel>();
            m_ColourPanel.Selected += OnColourSelected;

            m_RectTitle = rectMain.FindRect("Title");
            m_TxtName = m_RectTitle.FindComponent<Text>("Txt");
        }

        public override void Toggle(bool state) {
            m_Objs.ForEach(go => go.SetActive(state));
        }

        public void Initialise(EquippableVariant variant, ProductViewMode viewMode) {
            Toggle(variant != null);

            // A null variant clears the product data but keeps the last view mode.
            if (variant == null) {
                m_Variations = null;
                m_Variation = null;
                m_Product = null;
            } else {
                m_Variation = variant.Variation;
                m_Product = variant.Product;
                m_ViewMode = viewMode;
                RefreshDisplay();
            }
        }

        public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback) {
            base.Transition(type, direction, callback);
            m_ColourPanel.Transition(type, direction, null);
        }

        protected virtual void RefreshDisplay() {
            m_TxtName.text = m_Product.Name;
            m_RectTitle.StretchToFitWidth(m_TxtName, 0f);

            switch (m_ViewMode) {
                case ProductViewMode.Both:
                    // Both mode lists variations that are available or already owned. Other modes
                    // ask the product for only owned variations (Owned mode) or only unowned ones.
                    m_Variations = m_Product.Variations.FindAll(v => v.IsAvailable || v.IsOwned());
                    break;
                default:
                    bool owned = m_ViewMode == ProductViewMode.Owned;
                    m_Variations = m_Product.GetVariations(owned);
                    break;
            }

            RefreshColourSwatches();
        }

        private void RefreshColourSwatches() {
            List<IGameData> tiles = m_ColourPanel.GameData;

            // The existing grid is reused when it is non-empty, has the same count and contains
            // every listed variation, as when the same product's colour changes. In that case the
            // enter transitions replay and the selection moves. Any other list repopulates the
            // grid.
            if (tiles.Count > 0 && tiles.Count == m_Variations.Count && m_Variations.TrueForAll(v => tiles.Contains(v))) {
                m_ColourPanel.Tiles.ForEach(t => t.Transition(TransitionType.Enter, TransitionDirection.None, null));
                m_ColourPanel.SetSelected(m_Variation);
                OnVariationChanged();
            } else {
                m_ColourPanel.Populate(m_Variations, TransitionDirection.None, null);
                m_ColourPanel.SetSelected(m_Variation);
                OnVariationChanged();
            }
        }

        protected virtual void OnVariationChanged() {
        }

        private void OnColourSelected(ColourSwatchTile swatch) {
            // Tapping the swatch that is already selected does nothing.
            if (m_ColourPanel.SelectedId != swatch.Id) {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

                // Input stays off until the subscriber invokes this callback, which stops further
                // taps while the fighter updates.
                VariantSelected.Invoke(m_Product.GetVariant(swatch.Item.Id), () => {
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                });

                // The selection and subclass refresh happen right away, without waiting for the
                // callback.
                m_ColourPanel.SetSelected(swatch.Item);
                m_Variation = swatch.Item;
                OnVariationChanged();
            }
        }
	}
}
