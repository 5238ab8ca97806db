/*
 * Holds one outfit as at most one equipped variant per equipment layer, with a list of ids that
 * mirrors it and is rebuilt after each change. The JSON keeps only the id, name and variation ids,
 * so Deserialise fills just the id list, and OnPostDeserialise must run afterwards to look the
 * variants up in the stock and rebuild the equipment. GetHash reads the id list, so it reflects
 * either the loaded ids or the current equipment.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using System.Linq;
using UnityEngine;

public class OutfitState : GameData, ISerialisable, IDeserialisable
{
    #region Properties

    public const int MaxNameLength = 24;

    private Dictionary<EquipmentLayer, BrowseableVariant> m_Equipment;
    private List<string> m_EquipmentIds;

    #endregion // Properties

    #region Constructor

    public OutfitState()
    {
        m_Equipment = new Dictionary<EquipmentLayer, BrowseableVariant>();
        m_EquipmentIds = new List<string>();
        m_Id = "outfit";
        UpdateDeserialisedIds();
    }

    /// <summary>
    /// Only equipment and id are copied. The name keeps its default, and the id list is rebuilt
    /// from the copied equipment.
    /// </summary>
    public OutfitState(OutfitState state)
        : this()
    {
        m_Equipment = state.m_Equipment.Clone();
        m_Id = state.Id;
        UpdateDeserialisedIds();
    }

    #endregion // Constructor

    #region Methods

    public void SetName(string newName)
    {
        m_Name = newName;
    } 

    public List<BrowseableVariant> GetItems()
    {
        return m_Equipment.Values.ToList();
    }

    public BrowseableVariant GetItem(EquipmentLayer layer)
    {
        if (m_Equipment.ContainsKey(layer))
        {
            return m_Equipment[layer];
        }

        return null;
    }

    /// <summary>
    /// An item replaces whatever was in its layer.
    /// </summary>
    public void EquipItem(BrowseableVariant item)
    {
        if (item == null)
        {
            Debug.LogError("Item is null");
            return;
        }
        
        if (!m_Equipment.ContainsKey(item.Equipment.Layer))
        {
            m_Equipment.Add(item.Equipment.Layer, item);
        }
        else
        {
            m_Equipment[item.Equipment.Layer] = item;
        }

        UpdateDeserialisedIds();
    }

    public void UnequipItem(EquipmentLayer layer)
    {
        if (m_Equipment.ContainsKey(layer))
        {
            m_Equipment.Remove(layer);
            UpdateDeserialisedIds();
        }
    }

    /// <summary>
    /// Called by each method that changes the equipment, so the id list follows the dictionary.
    /// </summary>
    void UpdateDeserialisedIds()
    {
        m_EquipmentIds = new List<string>();

        foreach (var equipType in m_Equipment)
        {
            m_EquipmentIds.Add(equipType.Value.Id);
        }
    }

    /// <summary>
    /// Keeps only the hands and inner leg items, those that are present.
    /// The id list is rebuilt here.
    /// </summary>
    public void Clear()
    {
        var hand = GetItem(EquipmentLayer.Hands);
        var kit = GetItem(EquipmentLayer.LegInner);

        // The outer leg item is dropped along with every other layer.
        m_Equipment = new Dictionary<EquipmentLayer, BrowseableVariant>();
        if (kit != null)
        {
            m_Equipment.Add(EquipmentLayer.LegInner, kit);
        }
        if (hand != null)
        {
            m_Equipment.Add(EquipmentLayer.Hands, hand);
        }
        UpdateDeserialisedIds();
    }

    #endregion // Methods

    #region ISerialisable

    public JsonObject Serialise()
    {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("id", m_Id.ToJson());
        dict.Add("name", m_Name.ToJson());

        List<string> equipIds = new List<string>();
        foreach (var equipType in m_Equipment.Keys)
        {
            // Writes each item's variation id, while the mirrored id list holds each variant's own
            // Id.
            equipIds.Add(m_Equipment[equipType].Variation.Id);
        }

        dict.Add("items", equipIds.ToJson());
        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        m_Id = json["id"].String;
        SetName(json["name"].String);
        m_EquipmentIds = json["items"].ToListString();
    }

    public void OnPostDeserialise()
    {
        m_Equipment = new Dictionary<EquipmentLayer, BrowseableVariant>();

        var stock = Data.Instance.Stock;
        // Ids go through ValidateAndRemapEquipment before lookup, and any null lookup is logged
        // and skipped by EquipItem.
        var ids = m_EquipmentIds.Clone();
        stock.ValidateAndRemapEquipment(ids);
        for (int i = 0; i < ids.Count; i++)
        {
            var variant = stock.GetEquipmentVariant(ids[i]);
            EquipItem(variant);
        }
    }

    #endregion // ISerialisable

    #region Static

    /// <summary>
    /// The clone is named Current and keeps the constructor's default id.
    /// </summary>
    public static OutfitState Clone(OutfitState state)
    {
        var clone = new OutfitState()
        {
            m_Equipment = state.m_Equipment.Clone(),
            m_Name = "Current"
        };
        clone.UpdateDeserialisedIds();
        return clone;
    }

    /// <summary>
    /// E.g. Empty(0) gives the name "Outfit 0" and the id "of0".
    /// </summary>
    public static OutfitState Empty(int count)
    {
        var state = new OutfitState();
        state.SetName("Outfit " + count);
        state.m_Id = "of" + count;
        return state;
    }

    #endregion // Static

    #region Hash

    public string GetHash()
    {
        return m_EquipmentIds.Log(s => s, string.Empty);
    }

    #endregion // Hash
}
