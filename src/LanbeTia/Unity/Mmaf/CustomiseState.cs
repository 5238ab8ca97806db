/*
 * Holds a fighter's look (belt, skin product and colour, body, head) and an OutfitState of
 * equipped items per layer, and writes these to and reads them from a short-keyed JSON object that
 * carries an MD5 check value. Every constructor chains to the parameterless one, which sets stock
 * defaults and an empty outfit; the others then overwrite those defaults from a preset, fighter
 * info or another state. EquipItem routes each variant: skin colours replace the skin, bundles
 * equip their contents, and other items go into the outfit. OnDeserialised raises the belt from
 * the fighter's training and lets the outfit rebuild its items from stored ids.
 */
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class CustomiseState : FighterSaveState
    {
        /// <summary>
        /// Stock equipment id looked up by EquipDefaultShorts.
        /// </summary>
        public const string DefaultShortsId = "eqp1";
        /// <summary>
        /// Appended to both hash inputs, so the check value depends on this text as well as on the
        /// saved fields.
        /// </summary>
        private const string ClothVal = "clothes";

        /// <summary>
        /// Equipped items per layer; DeserialiseState replaces it as a whole, and the copy
        /// constructor builds a new one from the source.
        /// </summary>
        private OutfitState m_Current;
        
        /// <summary>
        /// Each preset item goes through EquipItem, so skin colours and bundles are routed as
        /// usual; preset.Skin is set afterwards and overrides any skin item in the list. The belt
        /// starts at White.
        /// </summary>
        public CustomiseState(FighterPreset preset) : this()
        {
            preset.Equipment.ForEach(v => EquipItem(v));
            SkinColour = preset.Skin.Variation;
            BaseSkin = preset.Skin.Product;
            Body = preset.Body;
            Head = preset.Head;
            BeltColour = DisciplineBelt.White;
        }

        /// <summary>
        /// Works like the preset constructor, but the belt is the fighter's highest belt.
        /// </summary>
        public CustomiseState(FighterInfo info) : this()
        {
            info.Equipment.ForEach(v => EquipItem(v));
            SkinColour = info.Skin.Variation;
            BaseSkin = info.Skin.Product;
            Body = info.Body;
            Head = info.Head;
            BeltColour = info.GetHighestBelt();
        }

        /// <summary>
        /// Defaults are the skin product holding variation skp3, that variation, body bd1 and that
        /// body's first head.
        /// </summary>
        public CustomiseState()
        {
            m_Current = OutfitState.Empty(0);
            BaseSkin = Data.Instance.Stock.Skins.Find(s => s.ContainsVariation("skp3"));
            SkinColour = BaseSkin.GetVariation("skp3");
            Body = Data.Instance.Stock.Bodies.FindById("bd1");
            Head = Body.Heads[0];
            BeltColour = DisciplineBelt.White;
        }

        /// <summary>
        /// Builds a new OutfitState from the source's outfit instead of sharing it; the other
        /// values are the same references as the source's.
        /// </summary>
        public CustomiseState(CustomiseState state) : this()
        {
            m_Current = new OutfitState(state.m_Current);
            SkinColour = state.SkinColour;
            BaseSkin = state.BaseSkin;
            Body = state.Body;
            Head = state.Head;
            BeltColour = state.BeltColour;
        }

        public DisciplineBelt BeltColour { get; private set; }
        
        public EquippableVariation SkinColour { get; private set; }

        public EquippableProduct BaseSkin { get; private set; }

        public BodyType Body { get; set; }

        public HeadType Head { get; set; }

        /// <summary>
        /// Belt and the ids of colour, skin, body and head are compared first, and any mismatch
        /// gives false; only then are the outfit items compared through OutfitState.Matches.
        /// </summary>
        public bool Matches(CustomiseState state)
        {
            if (
                new List<bool>
                {
                    BeltColour == state.BeltColour,
                    SkinColour.Id == state.SkinColour.Id,
                    BaseSkin.Id == state.BaseSkin.Id,
                    Body.Id == state.Body.Id,
                    Head.Id == state.Head.Id,
                }.Contains(false))
            {
                return false;
            }

            return m_Current.Matches(state.m_Current);
        }

		/// <summary>
		/// Product and variation both come from one variant, so they stay paired; the state is then
		/// saved.
		/// </summary>
		public void SetSkin(EquippableVariant variant)
		{
            SkinColour = variant.Variation;
            BaseSkin = variant.Product;
            Save();
        }

        /// <summary>
        /// Only raises the belt, using the enum's numeric order: a lower value is ignored, so this
        /// method never lowers BeltColour.
        /// </summary>
        public void SetBeltColour(DisciplineBelt belt)
        {
            if (belt >= BeltColour)
            {
                BeltColour = belt;
            }
        }

        /// <summary>
        /// With owned false, this gives the equipped items whose variation is not owned.
        /// </summary>
        public List<EquippableVariant> GetCurrentItems(bool owned)
        {
            return GetCurrentItems().FindAll(v => v.Variation.IsOwned() == owned);
        }

        public List<EquippableVariant> GetCurrentItems()
        {
            return m_Current.GetItems();
        }

        public EquippableVariant GetCurrentItem(EquipmentLayer layer)
        {
            return m_Current.GetItem(layer);
        }

        /// <summary>
        /// Replaces the outfit with newItems but keeps required pieces. Example: the old outfit has
        /// gloves, shorts and an item on layer L; newItems holds only a top, and layers is [L].
        /// Gloves and shorts are appended to newItems (the caller's list changes), the top is
        /// equipped, and the L item comes back because L is left empty.
        /// </summary>
        public void SetNewItems(List<EquippableVariant> newItems, List<EquipmentLayer> layers)
        {
            var oldItems = GetCurrentItems();

            if (Find(newItems, EquipmentLayer.Hands) == null)
            {
                // If the old outfit had no hands item, null is appended here, and EquipItem skips
                // it.
                newItems.Add(Find(oldItems, EquipmentLayer.Hands));
            }

            // Legwear counts as present on either the inner or the outer leg layer; only the first
            // such old item is carried over.
            if (Find(newItems, EquipmentLayer.LegInner, EquipmentLayer.LegOuter) == null)
            {
                newItems.Add(Find(oldItems, EquipmentLayer.LegInner, EquipmentLayer.LegOuter));
            }

            // Clear keeps the old hands and inner-leg items, and equipping newItems afterwards
            // replaces them wherever newItems fills those layers.
            m_Current.Clear();
            newItems.ForEach(v => EquipItem(v));

            // Old items return only for listed layers that the new set left empty; oldItems.Find
            // gives null when the old outfit had nothing there, and EquipItem ignores null.
            foreach (var layer in layers)
            {
                if (GetCurrentItem(layer) == null)
                {
                    EquipItem(oldItems.Find(v => v.Layer == layer));
                }
            }

            Save();
        }

        public void EquipItem(EquippableVariant variant)
        {
            if (variant == null)
            {
                return;
            }

            // Skin colours take no outfit layer; they replace the base skin and colour instead.
            if (variant.Product is SkinColour)
            {
                SetSkin(variant);
            }
            else if (variant.IsBundle)
            {
                // Each bundle item goes onto its own layer and replaces what was there; Save runs
                // once, after all of them.
                variant.Bundle.Contents.ForEach(v => m_Current.EquipItem(v));
                Save();
            }
            else
            {
                m_Current.EquipItem(variant);
                Save();
            }
        }

        /// <summary>
        /// A leg layer is removed only while the other leg layer is filled, so this method never
        /// empties both leg layers. Hands are never removed. Example: with only shorts on LegInner,
        /// removing LegInner does nothing; with trousers on LegOuter as well, the shorts come off.
        /// </summary>
        public void UnequipItem(EquipmentLayer layer)
        {
            if (layer == EquipmentLayer.LegInner)
            {
                if(m_Current.GetItem(EquipmentLayer.LegOuter) == null)
                {
                    return;
                }
            }
            else if (layer == EquipmentLayer.LegOuter)
            {
                if (m_Current.GetItem(EquipmentLayer.LegInner) == null)
                {
                    return;
                }
            }
            else if (layer == EquipmentLayer.Hands)
            {
                return;
            }
            m_Current.UnequipItem(layer);
            Save();
        }

        public void EquipDefaultShorts()
        {
            // Goes through EquipItem, so it replaces whatever is on that variant's layer and
            // saves.
            EquipItem(Data.Instance.Stock.GetEquipmentVariant(DefaultShortsId));
        }

        public override void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            // Raises the loaded belt to the fighter's highest trained belt when that is higher; it
            // never lowers the belt.
            SetBeltColour(fighter.Training.GetHighestBelt());
            m_Current.OnDeserialised(user, fighter);
        }

        /// <summary>
        /// Keys must match those read by DeserialiseState. '#' holds GetHashTwo over the same
        /// fields, so a save edited by hand stops matching on load.
        /// </summary>
        public override JsonObject SerialiseState()
        {
            var dict = new Dictionary<string, JsonObject>()
            {
                {"cu", m_Current.ToJson()},
                {"be", ((int)BeltColour).ToJson()},
                {"bo", Body.Id.ToJson()},
                {"h", Head.Id.ToJson()},
                {"s", BaseSkin.Id.ToJson()},
                {"co", SkinColour.Id.ToJson()},
                {"#",  GetHashTwo().ToJson()},
            };
            return dict.ToJson();
        }

        public override void DeserialiseState(JsonObject json)
        {
            // Order matters: the head is looked up on the Body loaded just before, and the colour
            // on the BaseSkin loaded just before.
            json.Try("cu",  obj => m_Current = obj.To<OutfitState>(), "current");
            json.Try("be",  obj => BeltColour = (DisciplineBelt)obj.Int, "belt");
            json.Try("bo",  obj => Body = Data.Instance.Stock.Bodies.FindById(obj.String), "body");
            json.Try("h",   obj => Head = Body.GetHead(obj.String), "head");
            json.Try("s",   obj => BaseSkin = Data.Instance.Stock.Skins.FindById(obj.String), "base");
            json.Try("co",  obj => SkinColour = BaseSkin.GetVariation(obj.String), "colour");
            json.Try("#",   obj =>
            {
                // Either hash form is accepted, and it is computed from the fields already loaded
                // above. A value matching neither, outside an attempted load, is logged with the
                // raw JSON and marks the game as cheated.
                if (GameState.AttemptedLoad == false && GetHashOne() != obj.String && GetHashTwo() != obj.String)
                {
                    Debug.LogError("Customisation has been tampered with!\n" + json);
                    GameState.Cheated = true;
                }
            }, "hash");
        }

        /// <summary>
        /// Returns the first variant on any of the given layers, or null if none is found.
        /// </summary>
        private static EquippableVariant Find(List<EquippableVariant> variants, params EquipmentLayer[] layers)
        {
            var l = layers.ToList();
            return variants.Find(v => l.Contains(v.Layer));
        }

        /// <summary>
        /// Alternative check value that adds the outfit id and uses the colour object instead of
        /// its id; it is accepted on load, but SerialiseState writes only GetHashTwo.
        /// </summary>
        private string GetHashOne()
        {
            var str = m_Current.Id + m_Current.GetHash() + BeltColour + Body.Id + Head.Id + BaseSkin.Id + SkinColour + ClothVal;
            return str.HashToMD5();
        }

        private string GetHashTwo()
        {
            // Fields are joined without separators and hashed, so changing any one of them changes
            // the result.
            var str = m_Current.GetHash() + BeltColour + Body.Id + Head.Id + BaseSkin.Id + SkinColour.Id + ClothVal;
            return str.HashToMD5();
        }
    }
}
