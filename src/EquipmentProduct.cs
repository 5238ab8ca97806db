/*
 * Equipment item that adds a layer, type and armour flag to a browseable product and adds its own
 * id to the fighter's inventory on purchase.
 */
using System;
using UnityEngine;

[Serializable]
public class EquipmentProduct : BrowseableProduct
{
    [SerializeField]
    EquipmentLayer m_Layer;
    [SerializeField]
    EquipmentType m_Type;
    [SerializeField]
    bool m_IsArmour;

    public EquipmentProduct()
    {

    }

    public EquipmentLayer Layer { get { return m_Layer; } }
    public EquipmentType Type { get { return m_Type; } }
    public bool IsArmour { get { return m_IsArmour; } }

    public override void Purchase()
    {
        base.Purchase();
        GameState.Fighter.Inventory.OwnEquipment(Id);
    }



    /// <summary>
    /// Formats as {id, name}.
    /// </summary>
    public override string ToString()
    {
        return "{" + m_Id + ", " + Name + "}";
    }
}
