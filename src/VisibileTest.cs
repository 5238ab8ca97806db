/*
 * Works out which equipped item types are covered by others. GetInvisible rebuilds a fixed table
 * of Combo rules on each call. It asks each Combo whether its whole set is equipped and merges the
 * hide lists of the matching Combos without duplicates. Combo.Check counts the equipped items
 * whose type is in its set.
 */
using System.Collections.Generic;

public static class VisibleManager
{
	private static List<Combo> m_Combos;

	public static List<ItemType> GetInvisible(List<ItemStateHolder> equipped)
	{
		// Recreated on each call, so the static list never builds up duplicate rules.
		m_Combos = new List<Combo>();

		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.Tshirt }, new List<ItemType>() { ItemType.RashGuardSleeveless }));
		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.GiSleeved, ItemType.Tshirt }, new List<ItemType>() { ItemType.RashGuardSleeved, ItemType.RashGuardSleeveless }));
		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.GiSleeveless, ItemType.Tshirt }, new List<ItemType>() { ItemType.RashGuardSleeveless }));
		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.Leggings }, new List<ItemType>() { ItemType.KneeLeft, ItemType.KneeRight, ItemType.AnkleLeft, ItemType.AnkleRight }));
		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.Shorts }, new List<ItemType>() { ItemType.TudoShorts }));
		// Example: wearing GiTrousers hides six types at once, covering both inner leg items and
		// all knee and ankle items.
		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.GiTrousers }, new List<ItemType>() { ItemType.TudoShorts, ItemType.Leggings, ItemType.KneeLeft, ItemType.KneeRight, ItemType.AnkleLeft, ItemType.AnkleRight }));
		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.ArmourShin },new List<ItemType>() {ItemType.AnkleLeft,ItemType.AnkleRight}));
		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.ArmourKnee },new List<ItemType>() {ItemType.KneeLeft,ItemType.KneeRight}));
		m_Combos.Add(new Combo(new List<ItemType>() { ItemType.ArmourShinKnee },new List<ItemType>() {ItemType.KneeLeft,ItemType.KneeRight, ItemType.AnkleLeft,ItemType.AnkleRight}));
		
		
		
		List<ItemType> toHide = new List<ItemType>();
		
		for (int i = 0; i < m_Combos.Count; i++)
		{
			List<ItemType> results = m_Combos[i].Check(equipped);
			for (int j = 0; j < results.Count; j++)
			{
				// Types named by several matching combos are added once. Example: with Leggings
				// and GiTrousers worn, KneeLeft appears once.
				if (toHide.Contains(results[j]) == false)
				{
					toHide.Add(results[j]);
				}
			}
		}		

		return toHide;
	}
}

public class Combo
{
	public Combo(List<ItemType> set, List<ItemType> hide)
	{
		m_Set = set;
		m_LayersToHide = hide;
	}
	
	private List<ItemType> m_Set;
	private List<ItemType> m_LayersToHide;

	/// <summary>
	/// Returns the rule's own hide list rather than a copy, so callers should only read it.
	/// </summary>
	public List<ItemType> Check(List<ItemStateHolder> equipped)
	{
		int numberInSet = 0;
		for (int i = 0; i < equipped.Count; i++)
		{
			if (m_Set.Contains(equipped[i].Type))
			{
				numberInSet++;
			}
		}
		// Every set type must be present. Example: for {GiSleeved, Tshirt}, wearing only Tshirt
		// gives 1 of 2 and nothing is hidden.
		if (numberInSet == m_Set.Count)
		{
			return m_LayersToHide;
		}
		return new List<ItemType>();
	}
}
