/*
 * Randomly dresses a fighter. It first expands every available product into all of its variants,
 * and in a pro fight it removes banned layers and other teams' branded items. It then makes a
 * random number of draws per body part, followed by one draw for each forced layer.
 * TryEquipFromPool removes every candidate sharing the drawn item's layer from both the pool and
 * the master list, so the result holds at most one item per layer. In a pro fight a beard whose
 * colours differ from the hair is swapped for a matching variation or dropped. The chosen items
 * are equipped and owned, then belt, body, head and skin are set.
 */
using System;
using System.Collections.Generic;

public class FighterEquipper
{
    /// <summary>
    /// Each value is the upper bound handed to Utilities.GetRandom for how many draws that body
    /// part gets; a part can end up with fewer items when its pool runs out.
    /// </summary>
    private static readonly Dictionary<BodyPart, int> ItemCountPerPart = new Dictionary<BodyPart, int>
    {
        {BodyPart.Head, 6},
        {BodyPart.Torso, 4},
        {BodyPart.Leg, 5},
        {BodyPart.None, 3},
    };

    /// <summary>
    /// These layers are stripped from the candidate list before any draw, but only when isProFight
    /// is true.
    /// </summary>
    private static readonly List<EquipmentLayer> BannedLayersInProFight = new List<EquipmentLayer>
    {
        EquipmentLayer.AnkleArmour,
        EquipmentLayer.Hat,
    };

    /// <summary>
    /// Each listed layer gets one extra draw after the per-part draws, which adds nothing if the
    /// layer was already filled or has no candidates left.
    /// </summary>
    public static readonly List<EquipmentLayer> ForcedLayers = new List<EquipmentLayer>
    {
        EquipmentLayer.LegInner,
        EquipmentLayer.Hands,
    };

    public static void Randomise(FighterProfile fighter, bool isProFight = true)
    {
        var products = Data.Instance.Stock.GetAvailableEquipment();
        // The flattened list is edited in place by the filters and draws below, so it holds only
        // what may still be picked.
        var allItems = products.Extract(p => p.Variations.Extract(v => p.GetVariant(v.Id))).Flatten();

        if(isProFight)
        {
            BannedLayersInProFight.ForEach(l => allItems.RemoveAll(v => v.Equipment.Layer == l));
            RemoveOtherTeams(fighter.Team.CurrentTeam, allItems);
        }

        var result = new List<BrowseableVariant>();

        foreach(var kvp in ItemCountPerPart)
        {
            // The pool is a separate list from allItems, which is why TryEquipFromPool has to
            // remove a filled layer from both.
            var pool = allItems.FindAll(v => v.Equipment.Layer.GetBodyPart() == kvp.Key);
            var amount = Utilities.GetRandom(0, kvp.Value);

            for(var i = 0; i < amount; i++)
                TryEquipFromPool(pool, result, allItems);
        }

        foreach(var layer in ForcedLayers)
        {
            var pool = allItems.FindAll(v => v.Equipment.Layer == layer);
            TryEquipFromPool(pool, result, allItems);
        }

        // Ensure equal beard and hair colours in pro fight

        if(isProFight)
        {
            var hair = result.Find(i => i.Equipment.Layer == EquipmentLayer.Hair);

            if(hair != null)
            {
                var beard = result.Find(i => i.Equipment.Layer == EquipmentLayer.Beard);

                if(beard != null)
                {
                    var primaryColour = hair.Variation.PrimaryColour;
                    var secondaryColour = hair.Variation.SecondaryColour;

                    if(primaryColour != beard.Variation.PrimaryColour || secondaryColour != beard.Variation.SecondaryColour)
                    {
                        // Looks in the same beard product for a variation with both colours equal
                        // to the hair's; for example, red and black hair needs a red and black
                        // beard variation.
                        var variation = beard.Product.Variations.Find(b => (b.PrimaryColour == primaryColour && b.SecondaryColour == secondaryColour));

                        // The mismatched beard is always removed and is only replaced when a
                        // matching variation exists; otherwise the fighter goes without a beard.
                        result.Remove(beard);

                        if(variation != null)
                            result.Add(beard.Product.GetVariant(variation.Id));
                    }
                }
            }
        }

        result.ForEach(i => fighter.Customisation.EquipItem(i));
        result.ForEach(i => fighter.Inventory.OwnEquipment(i.Id));

        // Belt follows the level fraction. For example, level 5 of max 10 with 8 belts gives 0.5 *
        // 8 = 4. The clamp keeps the result between 1 and the last belt value, and the cast uses
        // that number directly as the enum value.
        var pct = (float)fighter.State.Level / Data.Instance.Fighter.MaxLevel;
        var belts = Utilities.GetCount<DisciplineBelt>();
        // Level 0 gives 0, which is raised to 1, and the top level gives the belt count, which is
        // lowered to belts - 1.
        var clamped = UnityEngine.Mathf.Clamp((int)(belts * pct), 1, belts - 1);
        var belt = (DisciplineBelt)clamped;
        fighter.Customisation.SetBeltColour(belt);

        fighter.Customisation.Body = Data.Instance.Stock.Bodies.GetRandom();
        // The head comes from the chosen body's own heads, so the body has to be set first.
        fighter.Customisation.Head = fighter.Customisation.Body.Heads.GetRandom();

        var skin = Data.Instance.Stock.Skins.GetRandom();
        var skinVariation = skin.Variations.GetRandom();
        fighter.Customisation.SetSkin(skin.GetVariant(skinVariation.Id));
    }

    /// <summary>
    /// Drops items whose brand belongs to some team but not to the fighter's team, while brands
    /// that no team uses stay; nothing is removed when the fighter's team has Brand.None.
    /// </summary>
    public static void RemoveOtherTeams(Team team, List<BrowseableVariant> items)
    {
        if(team.Brand != Brand.None)
        {
            var teamBrands = Data.Instance.Teams.AllTeams.Extract(t => t.Brand);
            items.RemoveAll(i => teamBrands.Contains(i.Product.Brand) && i.Product.Brand != team.Brand);
        }
    }

    /// <summary>
    /// Applies the same brand filter to a list of products instead of variants.
    /// </summary>
    public static void RemoveOtherTeams(Team team, List<BrowseableProduct> items)
    {
        if(team.Brand != Brand.None)
        {
            var teamBrands = Data.Instance.Teams.AllTeams.Extract(t => t.Brand);
            items.RemoveAll(i => teamBrands.Contains(i.Brand) && i.Brand != team.Brand);
        }
    }

    private static void TryEquipFromPool(List<BrowseableVariant> pool, List<BrowseableVariant> resultList, List<BrowseableVariant> original)
    {
        var item = pool.GetRandom();

        if(item != null)
        {
            // Removing the layer from the master list keeps later body-part pools and the
            // forced-layer pass from offering a second item for it.
            original.RemoveAll(v => v.Equipment.Layer == item.Equipment.Layer);
            pool.RemoveAll(v => v.Equipment.Layer == item.Equipment.Layer);
            resultList.Add(item);
        }
    }
}
