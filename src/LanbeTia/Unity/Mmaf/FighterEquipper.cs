using System;
using System.Collections.Generic;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class FighterEquipper
	{
		/// <summary>
		/// Upper bounds passed to GetRandom for how many items each body part may get; None covers
		/// items with no body part.
		/// </summary>
		static readonly Dictionary<BodyPart, int> ItemCountPerPart = new Dictionary<BodyPart, int>()
		{
			{ BodyPart.Head, 6 },
			{ BodyPart.Torso, 4 },
			{ BodyPart.Leg, 5 },
			{ BodyPart.None, 3 }
		};
		
		/// <summary>
		/// Layers that shouldn't be in pro fights.
		/// </summary>
		static readonly List<EquipmentLayer> BannedLayersInProFight = new List<EquipmentLayer>()
		{
			EquipmentLayer.AnkleArmour,
			EquipmentLayer.Hat
		};

		/// <summary>
		/// These layers must always be equipped if possible
		/// </summary>
		public static readonly List<EquipmentLayer> ForcedLayers = new List<EquipmentLayer>()
		{
			EquipmentLayer.LegInner,
			EquipmentLayer.Hands
		};

		public static void Randomise(FighterProfile fighter, bool isProFight = true)
		{
			// all available products
			var products = Data.Instance.Stock.Equipment.FindAll(e => e.IsAvailable());
			// Flattens each available product into all its colour variants, so every variant is a
			// separate candidate.
			var allItems = products.Extract(p => p.Variations.Extract(v => p.GetVariant(v.Id))).Flatten();
			
			if(isProFight)
			{
				// Banned layers go first so neither the part loop nor the forced layers can pick
				// them.
				BannedLayersInProFight.ForEach(l => allItems.RemoveAll(v => v.Layer == l));
				// remove items from other teams
				RemoveOtherTeams(fighter.Team.CurrentTeam, allItems);
			}

			// what we'll be equipping them with
			var equipmentList = new List<EquippableVariant>();
			
			// first equip by body part
			foreach(var kvp in ItemCountPerPart)
			{
				// only get variants that belong to the current body part
				var inPart = allItems.FindAll(v => v.Part == kvp.Key);
				
				int numItems = Utilities.GetRandom(0, kvp.Value);
				for(int i = 0; i < numItems; i ++)
				{
					// Each pick removes its layer from allItems and from inPart, so a later pick in
					// the same part takes another layer.
					TryEquipFromPool(inPart, equipmentList, allItems);
				}
			}
			
			// then, for special layers like underwear
			foreach(var layer in ForcedLayers)
			{
				// Taken from allItems after the part loop, so a layer already equipped has nothing
				// left and is skipped.
				var forced = allItems.FindAll(v => v.Layer == layer);
				TryEquipFromPool(forced, equipmentList, allItems);
			}
			
			if(isProFight)
			{
				// Match Facial Hair to hair colour
				var hair = equipmentList.Find(i => i.Layer == EquipmentLayer.Hair);
				if (hair != null)
				{
					var beard = equipmentList.Find(i => i.Layer == EquipmentLayer.Beard);
					if (beard != null)
					{
						// beard match?
						var primaryColour = hair.Variation.PrimaryColour;
						var secondaryColour = hair.Variation.SecondaryColour;
						if (primaryColour != beard.Variation.PrimaryColour ||
						    secondaryColour != beard.Variation.SecondaryColour)
						{
							// find available variation
							var matchingVariation = beard.Product.Variations.Find(b => b.PrimaryColour == primaryColour &&
							                                               b.SecondaryColour == secondaryColour);
							// beard -> hair colour match? does that style offer this colour?
							equipmentList.Remove(beard);
							// With no beard in the hair colour the beard is dropped rather than
							// left mismatched.
							if (matchingVariation != null)
								equipmentList.Add(beard.Product.GetVariant(matchingVariation.Id));
						}
					}
				}
			}
			
			// equip on the character
			equipmentList.ForEach(i => fighter.Customisation.EquipItem(i));
			
			// then auto-unlock them
			equipmentList.ForEach(i => fighter.Equipment.Own(i.Id));
			
			// Grab level to populate belt colour
			float fighterLevel = fighter.State.Level;
			float fighterMaxLevel = (float)Data.Instance.Fighter.MaxLevel;
			// Example: level 15 of max 30 gives 0.5; with 8 belts the index becomes 4.
			float percToMaxEnum = fighterLevel / fighterMaxLevel;
			float numBelts = Utilities.GetCount<DisciplineBelt>();

			// Clamped to at least 1, so belt value 0 is never chosen, and at most the last belt value.
			int beltIndex = (int)Mathf.Clamp((int)(numBelts * percToMaxEnum), 1f, numBelts - 1f);
			fighter.Customisation.SetBeltColour((DisciplineBelt) beltIndex);
			
			// Grab random body and head
			fighter.Customisation.Body = Extensions.GetRandom(Data.Instance.Stock.Bodies);
			fighter.Customisation.Head = Extensions.GetRandom(fighter.Customisation.Body.Heads);
			
			// Grab random skin
			var skin = Data.Instance.Stock.Skins.GetRandom();
			var variation = skin.Variations.GetRandom();
			
			fighter.Customisation.SetSkin(skin.GetVariant(variation.Id));
		}

		public static void RemoveOtherTeams(Team team, List<EquippableVariant> items)
		{
			// Filters a projected list of products, then drops the variants whose product was removed.
			var products = items.Extract(v => v.Product);
			RemoveOtherTeams(team, products);
			items.RemoveAll(v => !products.Contains(v.Product));
		}

		public static void RemoveOtherTeams<T>(Team team, List<T> items) where T : BrowseableProduct
		{
			// A fighter with no brand keeps everything; otherwise only other teams' brands are
			// removed, unbranded items stay.
			if (team.Brand != Brand.None)
			{
				var teamBrands = Data.Instance.Teams.GetTeamBrands();
				items.RemoveAll(i => teamBrands.Contains(i.Brand) && i.Brand != team.Brand);
			}
		}

		/// <summary>
		/// Randomises an item from the given pool, adding it to the result list.
		/// Removes all other items with that layer from the original list.
		/// </summary>
		static void TryEquipFromPool(List<EquippableVariant> pool, List<EquippableVariant> resultList, List<EquippableVariant> original)
		{
			var item = pool.GetRandom();
			if(item != null)
			{
				// remove old of same layer
				original.RemoveAll(v => v.Layer == item.Layer);
				pool.RemoveAll(v => v.Layer == item.Layer);
				resultList.Add(item);
			}
		}
	}
}
