/*
 * Maps each equipment layer to one equipped variant and keeps a list of those variants' ids that
 * is rebuilt after every change. Deserialise fills only the id list, and GetHash joins it.
 * OnDeserialised turns the ids back into variants by validating them for the user and equipping
 * each one from stock. Matches compares two outfits layer by layer on variant ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class OutfitState : GameData, ISerialisable, IDeserialisable
    {
        /// <summary>
        /// At most one variant per layer; equipping onto a filled layer replaces the variant there.
        /// </summary>
        private Dictionary<EquipmentLayer, EquippableVariant> m_Equipment;

        /// <summary>
        /// Variant ids kept in step with m_Equipment by UpdateDeserialisedIds; before
        /// OnDeserialised runs, this is the only loaded content.
        /// </summary>
        private List<string> m_EquipmentIds;

        public OutfitState()
        {
            m_Equipment = new Dictionary<EquipmentLayer, EquippableVariant>();
            m_EquipmentIds = new List<string>();
            m_Id = "outfit";
            UpdateDeserialisedIds();
        }

        public OutfitState(OutfitState state)
            : this()
        {
            // Clones the dictionary and then rebuilds the id list from the clone.
            m_Equipment = state.m_Equipment.Clone<EquipmentLayer, EquippableVariant>();
            m_Id = state.Id;
            UpdateDeserialisedIds();
        }

        public bool Matches(OutfitState state)
        {
            // Equal counts, plus every layer here being present in the other outfit with the same
            // variant id, mean both outfits hold the same layers.
            if (m_Equipment.Count != state.m_Equipment.Count)
            {
                return false;
            }

            foreach (var entry in m_Equipment)
            {
                if(state.m_Equipment.ContainsKey(entry.Key) == false)
                {
                    return false;
                }

                if(state.m_Equipment[entry.Key].Id != entry.Value.Id)
                {
                    return false;
                }
            }

            return true;
        }

        public List<EquippableVariant> GetItems()
        {
            return m_Equipment.Values.ToList();
        }

        public EquippableVariant GetItem(EquipmentLayer layer)
        {
            if (m_Equipment.ContainsKey(layer))
            {
                return m_Equipment[layer];
            }
            return null;
        }

        public void EquipItem(EquippableVariant item)
        {
            // A null item is logged and ignored, leaving the outfit unchanged.
            if (item == null)
            {
                Debug.LogError("Item is null");
                return;
            }

            if (m_Equipment.ContainsKey(item.Layer) == false)
            {
                m_Equipment.Add(item.Layer, item);
            }
            else
            {
                m_Equipment[item.Layer] = item;
            }

            UpdateDeserialisedIds();
        }

        public void UnequipItem(EquipmentLayer layer)
        {
            if(m_Equipment.ContainsKey(layer))
            {
                m_Equipment.Remove(layer);
                UpdateDeserialisedIds();
            }
        }

        public void Clear()
        {
            // Keeps the Hands and LegInner items when present, then refreshes the id list.
            var hands = GetItem(EquipmentLayer.Hands);
            var shorts = GetItem(EquipmentLayer.LegInner);
            m_Equipment = new Dictionary<EquipmentLayer, EquippableVariant>();
            if (shorts != null)
            {
                m_Equipment.Add(EquipmentLayer.LegInner, shorts);
            }
            if (hands != null)
            {
                m_Equipment.Add(EquipmentLayer.Hands, hands);
            }
            UpdateDeserialisedIds();
        }

		private void UpdateDeserialisedIds()
		{
			// Rebuilt from scratch in dictionary order, and that order feeds GetHash and through
			// it CustomiseState's check value.
			m_EquipmentIds = new List<string>();

            foreach (var entry in m_Equipment)
            {
                m_EquipmentIds.Add(entry.Value.Id);
            }
		}

        public void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            // Items are cleared first and then re-equipped from the saved ids. The copy is needed
            // because each EquipItem rebuilds m_EquipmentIds, which would shrink the list the loop
            // reads. A later id on the same layer replaces an earlier one.
            m_Equipment = new Dictionary<EquipmentLayer, EquippableVariant>();
            var stock = Data.Instance.Stock;

            // make a copy of the ids
            var ids = m_EquipmentIds.Clone();

            // validate and remap the ids for the user
            stock.ValidateAndRemapEquipment(ids, user);

            // equip
            for (int i = 0; i < ids.Count; i++)
            {
                EquipItem(stock.GetEquipmentVariant(ids[i]));
            }
        }

        public JsonObject Serialise()
        {
            var keys = m_Equipment.Values.ToList().Extract(v=>v.Variation.Id);

            return new Dictionary<string, JsonObject>
                {
                    { "id", m_Id.ToJson() },
                    { "items", keys.ToJson() },
                }.ToJson();
        }

        public void Deserialise(JsonObject json)
        {
            json.Try("i", obj => m_Id = obj.String, "id");
            json.Try("e", obj => m_EquipmentIds = obj.ToListString(), "items");
        }

        public static OutfitState Empty(int count)
        {
            // The id is "of" plus count, so Empty(0) gives of0; the initializer overrides the
            // "outfit" id set by the constructor.
            return new OutfitState { m_Id = "of" + count };
        }

		public string GetHash()
		{
            // Built from m_EquipmentIds, so it reflects the ids as last loaded or rebuilt, in
            // their order.
            return m_EquipmentIds.Stringify(s => s);
        }
    }
}
