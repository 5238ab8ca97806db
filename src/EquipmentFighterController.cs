/*
 * Plays a shop preview pose on this fighter for an equipment product, chosen through the product's
 * layer in StateMap. The pose is started by setting a state value and firing the "Execute" trigger
 * on the Animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentFighterController : FighterController
{
    /// <summary>
    /// Preview poses per equipment layer; hands pick randomly between two poses. A layer not listed
    /// here plays no preview.
    /// </summary>
    private static readonly Dictionary<EquipmentLayer, List<ShopFighterState>> StateMap = new Dictionary<EquipmentLayer, List<ShopFighterState>>()
    {
        { EquipmentLayer.Hat, new List<ShopFighterState>() { ShopFighterState.Head } },
        { EquipmentLayer.Hair, new List<ShopFighterState>() { ShopFighterState.Head } },
        { EquipmentLayer.Face, new List<ShopFighterState>() { ShopFighterState.Head } },
        { EquipmentLayer.Eyes, new List<ShopFighterState>() { ShopFighterState.Head } },
        { EquipmentLayer.Beard, new List<ShopFighterState>() { ShopFighterState.Head } },
        { EquipmentLayer.FaceAccessory, new List<ShopFighterState>() { ShopFighterState.Head } },

        { EquipmentLayer.TorsoInner, new List<ShopFighterState>() { ShopFighterState.Body } },
        { EquipmentLayer.TorsoMedium, new List<ShopFighterState>() { ShopFighterState.Body } },
        { EquipmentLayer.TorsoOuter, new List<ShopFighterState>() { ShopFighterState.Body } },

        { EquipmentLayer.Hands, new List<ShopFighterState>() { ShopFighterState.Hands1, ShopFighterState.Hands2 } },

        { EquipmentLayer.LegInner, new List<ShopFighterState>() { ShopFighterState.Legs } },
        { EquipmentLayer.LegOuter, new List<ShopFighterState>() { ShopFighterState.Legs } },

        { EquipmentLayer.KneeSupports, new List<ShopFighterState>() { ShopFighterState.Legs } },
        { EquipmentLayer.KneeArmour, new List<ShopFighterState>() { ShopFighterState.Legs } },

        { EquipmentLayer.AnkleSupports, new List<ShopFighterState>() { ShopFighterState.Legs } },
        { EquipmentLayer.AnkleArmour, new List<ShopFighterState>() { ShopFighterState.Legs } },

        { EquipmentLayer.BodyTattoo, new List<ShopFighterState>() { ShopFighterState.Body } },
        { EquipmentLayer.FaceTattoo, new List<ShopFighterState>() { ShopFighterState.Head } },
    };

    public void PlayAnimationFor(EquipmentProduct product)
    {
        List<ShopFighterState> states;
        // The preview starts only while base layer 0 is in "Custom_Idle". This means a pose that
        // is already playing is never restarted by another product, and a layer without an entry
        // leaves the fighter idle.
        if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Custom_Idle") && StateMap.TryGetValue(product.Layer, out states))
        {
            // For Hands, one of Hands1 or Hands2 is chosen; every other layer has a single pose.
            // The enum value goes to SetState, and the "Execute" trigger then starts the pose.
            SetState((int)states.GetRandom());
            m_Animator.SetTrigger("Execute");
        }
    }
}
