/*
 * Tile panel used for both the browse and deck lists: it gives each tile the panel's Deck and drag
 * and press delegates, shows an Empty object when populated with no tiles, and builds the floating
 * clone used while dragging.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class SkillDeckPanel : TilePanel<SkillDeckTile>
	{
		private GameObject m_Empty, m_Clone;
		private Deck m_Deck;

		public Action<SkillDeckTile> LongPress = delegate { };
		public Action<SkillDeckTile> Grabbed = delegate { };
		public Action<Interaction> Holding = delegate { };
		public Action<Interaction> Dropped = delegate { };

		#region Monobehaviour

		protected override void Awake()
		{
			base.Awake();

			m_Empty = m_Transform.FindGameObject("Empty");

			m_Clone = m_Transform.FindGameObject("Clone");
			m_Clone.SetActive(false);
		}

		#endregion

		protected override void OnPopulated()
		{
			base.OnPopulated();

			m_Empty.SetActive(Tiles.Count == 0);
		}

		protected override void InitialiseTile(SkillDeckTile tile, IGameData data, Rect pos, int index)
		{
			// The deck is set before base initialisation runs, and the delegates are copied onto
			// the tile as their values at this point, so handlers must be attached before
			// populating.
			tile.SetDeck(m_Deck);

			base.InitialiseTile(tile, data, pos, index);

			tile.LongPress = LongPress;
			tile.Grabbed = Grabbed;
			tile.Holding = Holding;
			tile.Dropped = Dropped;
		}

		public void Initialise(Deck deck)
		{
			m_Deck = deck;
		}

		#region Card

		public SkillDeckTile CloneCard(SkillDeckTile tile, RectTransform parent)
		{
			PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Pickup);

			// Clone
			SkillDeckTile newTile = m_Clone.Clone<SkillDeckTile>(parent);
			RectTransform newTileRect = newTile.GetRect();
			// Anchored at the parent's bottom-left with a centred pivot, so anchoredPosition is
			// measured from that corner and the card centres on the set point.
			newTileRect.SetAnchor(0, 0);
			newTileRect.pivot = Vector2.one * 0.5f;
			newTile.SetActive(true);



			// Setup deck
			newTile.SetDeck(m_Deck);
			newTile.Initialise(tile.Item, 0);
			// The clone takes no input and shows no stacks, so it serves only as the dragged
			// visual.
			newTile.ToggleInteractable(false);
			newTile.ToggleStacks(false);

			// Canvas
			Canvas canvas = newTile.RootObject.AddComponent<Canvas>();
			if (Input.GetKey(KeyCode.LeftControl))
			{
				canvas.overrideSorting = true;
				canvas.sortingLayerName = "UI";
			}

			// Fx
			newTile.PlayFx(DeckCardFx.ClonePickup);
			tile.PlayFx(DeckCardFx.CardPickup);

			return newTile;
		}

		#endregion
	}
}
