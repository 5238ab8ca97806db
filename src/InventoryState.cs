/*
 * Records which equipment variant ids a fighter owns, plus a list of missing ids, and writes them
 * to JSON with a check hash. Adding a new id calls Save, which caches the game state only when
 * this object is GameState.Fighter.Inventory. On load the stored hash is checked first, then owned
 * and missing ids are combined and passed to the stock for validation.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class InventoryState : ISerialisable, IDeserialisable
{
    const string InvVal = "collection";

    List<string> m_Equipment;
    List<string> m_Missing;

    #region Properties

    public int EquipmentCount { get { return m_Equipment.Count; } }

    #endregion // Properties

    #region Constructor

    public InventoryState()
    {
        m_Equipment = new List<string>();
        m_Missing = new List<string>();
    }

    #endregion // Constructor

    #region Methods

    public void OwnAllVariations(EquipmentProduct product)
    {
        product.Variations.ForEach(v => OwnEquipment(v.Id));
        Save();
    }

    public void OwnEquipment(string id)
    {
        // Ids containing "br" are rejected with an ArgumentException; an id already owned is not
        // added twice.
        if (id.Contains("br"))
        {
            throw new ArgumentException("Tried to browseable product rather than its variant!");
        }
        if (!m_Equipment.Contains(id))
        {
            m_Equipment.Add(id);
            Save();
        }
    }

    public bool HasEquipment(string id)
    {
        return m_Equipment.Contains(id);
    }

    void Save()
    {
        if(GameState.Fighter != null)
            if(GameState.Fighter.Inventory != null)
                if(GameState.Fighter.Inventory == this)
                    GameState.SaveToCache();
    }

    #endregion // Methods

    #region ISerialisable

    public JsonObject Serialise()
    {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("equipment", m_Equipment.ToJson());
        dict.Add("missing", m_Missing.ToJson());
        dict.Add("hash", GetHash().ToJson());
        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        json.Try("equipment", obj => m_Equipment = obj.ToListString());
        json.Try("missing", obj => m_Missing = obj.ToListString());

        //hash
        if (!GameState.AttemptedLoad)
        {
            if (json.Contains("hash"))
            {
                string hash = json["hash"].String;
                if (GetHash() != hash)
                {
                    UnityEngine.Debug.LogError("Inventory has been tampered with!");
                    GameState.Cheated = true;
                }
            }
        }

        //combine
        var both = m_Equipment.Clone();
        both.AddRange(m_Missing);
        m_Missing = Data.Instance.Stock.ValidateAndRemapEquipment(both);
        m_Equipment = both;
    }

    #endregion // ISerialisable

    #region Hash

    string GetHash()
    {
        // The hash follows list order: owned ids x then y give the MD5 of
        // "collectionxycollection".
        string hash = InvVal;
        m_Equipment.ForEach(e => hash += e);
        hash += InvVal;
        return hash.HashToMD5();
    }

    #endregion // Hash
}
