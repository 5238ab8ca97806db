/*
 * Holds a fighter's look: the worn outfit, belt, body, head and skin, plus its JSON form with a
 * check hash. Every constructor first runs the parameterless one, which picks fixed stock
 * defaults, then overwrites them from a preset, fighter info or another state. Item changes go to
 * the OutfitState, except skin-colour products, which are routed to SetSkin. Each change calls
 * Save, which caches the game state only when this object is GameState.Fighter.Customisation, so a
 * state still being built is not written.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using System.Linq;

public class CustomiseState : ISerialisable, IDeserialisable
{
    const string ClothVal = "clothes";

    #region Properties

    OutfitState m_Current;

    public DisciplineBelt BeltColour { get; private set; }
    public BrowseableVariation SkinColour { get; private set; }
    public BrowseableProduct BaseSkin { get; private set; }
    public BodyType Body { get; set; }
    public HeadType Head { get; set; }

    #endregion // Properties

    #region Constructor

    public CustomiseState(FighterPreset preset)
        : this()
    {
        EquipItem(preset.Hair);
        EquipItem(preset.Beard);
        EquipItem(preset.Top);
        EquipItem(preset.Bottoms);
        EquipItem(preset.Gloves);

        this.SkinColour = preset.Skin.Variation;
        this.BaseSkin = preset.Skin.Product;
        this.Body = preset.Body;
        this.Head = preset.Head;
        this.BeltColour = DisciplineBelt.White;
    }

    public CustomiseState(FighterInfo info)
        : this()
    {
        info.Equipment.ForEach(v => EquipItem(v));
        this.SkinColour = info.Skin.Variation;
        this.BaseSkin = info.Skin.Product;
        this.Body = info.Body;
        this.Head = info.Head;
        this.BeltColour = info.GetHighestBelt();
    }

    public CustomiseState()
    {
        m_Current = OutfitState.Empty(0);
        this.BaseSkin = Data.Instance.Stock.Skins.Find(s => s.ContainsVariation("skp3"));
        this.SkinColour = BaseSkin.GetVariation("skp3");
        this.Body = Data.Instance.Stock.Bodies.FindById("bd1");
        this.Head = Body.Heads[0];
        this.BeltColour = DisciplineBelt.White;
    }

    /// <summary>
    /// The outfit is copied through the OutfitState copy constructor, which takes its equipment and
    /// id.
    /// </summary>
    public CustomiseState(CustomiseState state)
        : this()
    {
        m_Current = new OutfitState(state.m_Current);
        this.SkinColour = state.SkinColour;
        this.BaseSkin = state.BaseSkin;
        this.Body = state.Body;
        this.Head = state.Head;
        this.BeltColour = state.BeltColour;
    }

    #endregion // Constructor

    #region Methods

    public void SetSkin(BrowseableVariant variant)
    {
        this.SkinColour = variant.Variation;
        this.BaseSkin = variant.Product;
        Save();
    }

    /// <summary>
    /// The belt can only rise or stay; a belt lower than the current one is ignored.
    /// </summary>
    public void SetBeltColour(DisciplineBelt belt)
    {
        if (belt >= BeltColour)
        {
            BeltColour = belt;
        }
    }

    public List<BrowseableVariant> GetCurrentItems(bool owned)
    {
        return GetCurrentItems().FindAll(v => v.Variation.IsOwned() == owned);
    }

    public List<BrowseableVariant> GetCurrentItems()
    {
        return m_Current.GetItems();
    }

    public BrowseableVariant GetCurrentItem(EquipmentLayer layer)
    {
        return m_Current.GetItem(layer);
    }

    /// <summary>
    /// Returns the first variant whose equipment layer is any of the given layers, or null.
    /// </summary>
    static BrowseableVariant Find(List<BrowseableVariant> variants, params EquipmentLayer[] layers)
    {
        var meh = layers.ToList();
        return variants.Find(v => meh.Contains(v.Equipment.Layer));
    }

    /// <summary>
    /// Adds to the caller's newItems list: when it has no hands item, or no inner or outer leg
    /// item, the current one is carried over so those slots are not emptied. Clear then keeps only
    /// the hands and inner leg items before the new ones are equipped, and each layer in layers
    /// still empty afterwards gets its old item back. A carried-over null is ignored by EquipItem.
    /// </summary>
    public void SetNewItems(List<BrowseableVariant> newItems, List<EquipmentLayer> layers)
    {
        var current = GetCurrentItems();

        if (Find(newItems, EquipmentLayer.Hands) == null)
            newItems.Add(Find(current, EquipmentLayer.Hands));

        if (Find(newItems, EquipmentLayer.LegInner, EquipmentLayer.LegOuter) == null)
            newItems.Add(Find(current, EquipmentLayer.LegInner, EquipmentLayer.LegOuter));

        m_Current.Clear();
        newItems.ForEach(v => EquipItem(v));

        //re-equip old stuff if nothing is there.
        foreach (var layer in layers)
        {
            if (GetCurrentItem(layer) == null)
            {
                EquipItem(current.Find(v => v.Equipment.Layer == layer));
            }
        }

        Save();
    }

    public void EquipItem(BrowseableVariant item)
    {
        // Null items are ignored, so callers can pass lookups that found nothing.
        if (item == null)
        {
            return;
        }

        if (item.Product is SkinColour)
        {
            //if item is colour, skin colour
            SetSkin(item);
        }
        else
        {
            m_Current.EquipItem(item);
            Save();
        }
    }

    /// <summary>
    /// Hands can never be unequipped, and a leg layer is only removed while the other leg layer is
    /// filled, so the legs are never left bare; e.g. with only LegInner worn, unequipping LegInner
    /// does nothing.
    /// </summary>
    public void UnequipItem(EquipmentLayer layer)
    {
        if (layer == EquipmentLayer.LegInner)
        {
            if (m_Current.GetItem(EquipmentLayer.LegOuter) == null)
                return;
        }
        else if (layer == EquipmentLayer.LegOuter)
        {
            if (m_Current.GetItem(EquipmentLayer.LegInner) == null)
                return;
        }
        else if (layer == EquipmentLayer.Hands)
        {
            return;
        }

        m_Current.UnequipItem(layer);
        Save();
    }

    void Save()
    {
        if (GameState.Fighter != null)
            if (GameState.Fighter.Customisation != null)
                if (GameState.Fighter.Customisation == this)
                    GameState.SaveToCache();
    }

    #endregion // Methods

    #region ISerialisable

    /// <summary>
    /// Body, head, colour and base are stored as ids, which Deserialise looks up again in the
    /// stock; the hash uses the second hash form.
    /// </summary>
    public JsonObject Serialise()
    {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("current", m_Current.ToJson());
        dict.Add("belt", ((int)BeltColour).ToJson());
        dict.Add("body", Body.Id.ToJson());
        dict.Add("head", Head.Id.ToJson());
        dict.Add("colour", SkinColour.Id.ToJson());
        dict.Add("base", BaseSkin.Id.ToJson());
        dict.Add("hash", GetHashTwo().ToJson());
        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        m_Current = json["current"].To<OutfitState>();
        this.BeltColour = (DisciplineBelt)json["belt"].Int;

        string body = json["body"].String;
        string head = json["head"].String;
        string skin = json["colour"].String;
        string baseP = json["base"].String;

        var stock = Data.Instance.Stock;

        // The head is looked up on the loaded body and the colour on the loaded base skin, so body
        // and base must be set first.
        Body = stock.Bodies.FindById(body);
        Head = Body.GetHead(head);
        BaseSkin = stock.Skins.FindById(baseP);
        this.SkinColour = BaseSkin.GetVariation(skin);

        //hash check
        if (!GameState.AttemptedLoad)
        {
            if (json.Contains("hash"))
            {
                var hashVal = json["hash"].String;
                if (GetHashOne() != hashVal && GetHashTwo() != hashVal)
                {
                    UnityEngine.Debug.LogError("Customisation has been tampered with!");
                    GameState.Cheated = true;
                }
            }
        }

        m_Current.OnPostDeserialise();
    }

    #endregion // ISerialisable

    #region Hash

    string GetHashOne()
    {
        string val = m_Current.Id +
                     m_Current.GetHash() + 
                     BeltColour.ToString() +
                     Body.Id +
                     Head.Id +
                     BaseSkin.Id +
                     SkinColour +
                     ClothVal;
        return val.HashToMD5();
    }

    /// <summary>
    /// Leaves out the outfit id, and joins the skin colour's id where GetHashOne joins the colour
    /// object's string form.
    /// </summary>
    string GetHashTwo()
    {
        string val = m_Current.GetHash() + 
                     BeltColour.ToString() +
                     Body.Id +
                     Head.Id +
                     BaseSkin.Id +
                     SkinColour.Id +
                     ClothVal;
        return val.HashToMD5();
    }

    #endregion // Hash
}
