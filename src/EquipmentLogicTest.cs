/*
 * Simulates equipping clothing in an IMGUI window using sixteen fixed items. Clicking an item's Id
 * calls EquipItem, and clicking an equipped Id calls UnEquipItem. Both rebuild m_Visible through
 * CalculateVisible, which asks VisibleManager which types are covered by others. "Get Names"
 * splits m_Visible into torso and leg groups to build model file names, then builds material names
 * from the same list. Every model name is assembled by AddToFileName, which appends "_Type" for
 * each non-null holder.
 */
using System.Collections.Generic;

using UnityEngine;

public class EquipmentLogicTest : MonoBehaviour
{
	/// <summary>
	/// Background for alternate rows of the item table.
	/// </summary>
	private GUIStyle m_Style;
	private List<ItemStateHolder> m_Items;
	/// <summary>
	/// Holds at most one item per ItemLayers value; EquipItem enforces this.
	/// </summary>
	private List<ItemStateHolder> m_Equipped;
	/// <summary>
	/// Subset of m_Equipped with covered items removed; it is replaced by a new list on every
	/// CalculateVisible.
	/// </summary>
	private List<ItemStateHolder> m_Visible;

	/// <summary>
	/// Replaced only when "Get Names" is pressed, so it can lag behind the current equipment.
	/// </summary>
	private List<string> m_ModelNames;
	private List<string> m_MaterialNames;

	private void Awake()
	{
		m_Style = new GUIStyle();
		// A 600x1 texture of faint cyan, used as the row background.
		m_Style.normal.background = MakeTex(600, 1, new Color(0f, 1f, 1f, 0.1f));

		m_Items = new List<ItemStateHolder>();
		// All items are Blue and Small. Several layers hold two or three items, so only one item
		// of each such group can be worn at a time.
		m_Items.Add(new ItemStateHolder("e1", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.InnerTorso, ItemType.RashGuardSleeved));
		m_Items.Add(new ItemStateHolder("e2", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.InnerTorso, ItemType.RashGuardSleeveless));
		m_Items.Add(new ItemStateHolder("e3", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.MediumTorso, ItemType.Tshirt));
		m_Items.Add(new ItemStateHolder("e4", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.OuterTorso, ItemType.GiSleeved));
		m_Items.Add(new ItemStateHolder("e5", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.OuterTorso, ItemType.GiSleeveless));
		m_Items.Add(new ItemStateHolder("e6", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.InnerLeg, ItemType.TudoShorts));
		m_Items.Add(new ItemStateHolder("e7", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.InnerLeg, ItemType.Leggings));
		m_Items.Add(new ItemStateHolder("e8", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.OuterLeg, ItemType.Shorts));
		m_Items.Add(new ItemStateHolder("e9", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.OuterLeg, ItemType.GiTrousers));
		m_Items.Add(new ItemStateHolder("e10", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.Knee, ItemType.KneeLeft));
		m_Items.Add(new ItemStateHolder("e11", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.Knee, ItemType.KneeRight));
		m_Items.Add(new ItemStateHolder("e12", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.Ankle, ItemType.AnkleLeft));
		m_Items.Add(new ItemStateHolder("e13", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.Ankle, ItemType.AnkleRight));
		m_Items.Add(new ItemStateHolder("e14", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.ArmourLeg, ItemType.ArmourKnee));
		m_Items.Add(new ItemStateHolder("e15", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.ArmourLeg, ItemType.ArmourShin));
		m_Items.Add(new ItemStateHolder("e16", ItemStateHolder.ClothColour.Blue, ItemStateHolder.BodySize.Small, ItemStateHolder.ItemLayers.ArmourLeg, ItemType.ArmourShinKnee));

		m_Equipped = new List<ItemStateHolder>();
		m_Visible = new List<ItemStateHolder>();

		m_ModelNames = new List<string>();
		m_MaterialNames = new List<string>();
	}

	private void OnGUI()
	{
		GUILayout.BeginHorizontal();

		DrawAllItems();		
		DrawEquipped();		
		DrawVisible();
		DrawGetItemNames();

		GUILayout.EndHorizontal();
	}

	private void DrawAllItems()
	{
		GUILayout.BeginVertical();
		GUILayoutOption width = GUILayout.Width(150);

		GUILayout.Box("Available Items");
		GUILayout.BeginHorizontal();
		GUILayout.Box("Id", width);
		GUILayout.Box("Colour", width);
		GUILayout.Box("Size", width);
		GUILayout.Box("Layer", width);
		GUILayout.Box("Type", width);
		GUILayout.EndHorizontal();
		for (int i = 0; i < m_Items.Count; i++)
		{
			// Even rows get the tinted style, which gives striped rows.
			if (i % 2 == 0)
			{
				GUILayout.BeginHorizontal(m_Style);
			}
			else
			{
				GUILayout.BeginHorizontal();
			}
			if (GUILayout.Button(m_Items[i].Id, width))
			{
				EquipItem(m_Items[i]);
			}
			GUILayout.Label("        " + m_Items[i].Colour, width);
			GUILayout.Label("        " + m_Items[i].Size, width);
			GUILayout.Label("    " + m_Items[i].Layer, width);
			GUILayout.Label("    " + m_Items[i].Type, width);
			
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();

	}
	
	private void DrawEquipped()
	{
		GUILayout.BeginVertical();
		GUILayoutOption width = GUILayout.Width(60);
		GUILayout.Box("Equipped", width);
		for (int i = 0; i < m_Equipped.Count; i++)
		{
			if (GUILayout.Button(m_Equipped[i].Id, width))
			{
				UnEquipItem(m_Equipped[i]);
			}
		}
		GUILayout.EndVertical();
	}
	
	private void DrawVisible()
	{
		GUILayout.BeginVertical();
		GUILayoutOption width = GUILayout.Width(150);
		GUILayout.Box("Visible", width);
		for (int i = 0; i < m_Equipped.Count; i++)
		{
		}
		GUILayout.EndVertical();
	}

	private void DrawGetItemNames()
	{
		GUILayout.BeginVertical();
		GUILayoutOption width = GUILayout.Width(150);
		GUILayout.Box("File Names", width);

		if (GUILayout.Button("Get Names", width))
		{
			// Both steps read m_Visible, so covered items get neither a model name nor a material
			// name.
			GroupItems(m_Visible);
			GetMaterialFiles(m_Visible);
		}
		
		GUILayout.Box("Models Names");
		for (int i = 0; i < m_ModelNames.Count; i++)
		{
			GUILayout.Label(m_ModelNames[i], width);
		}

		GUILayout.Box("Material Names");
		for (int i = 0; i < m_MaterialNames.Count; i++)
		{
			GUILayout.Label(m_MaterialNames[i], width);
		}
		GUILayout.EndVertical();
	}

	private void EquipItem(ItemStateHolder item)
	{
		// Check item not already equipped
		if (m_Equipped.Contains(item) == false)
		{
			// Check no clothes are using the same layer
			bool layerExists = true;
			// The flag turns false when any equipped item already uses the same layer.
			for (int i = 0; i < m_Equipped.Count; i++)
			{
				if (m_Equipped[i].Layer == item.Layer)
				{
					layerExists = false;
				}
			}
			// Example: with e1 (InnerTorso) equipped, clicking e2 (also InnerTorso) does nothing
			// until e1 is unequipped.
			if (layerExists)
			{
				m_Equipped.Add(item);
				CalculateVisible();
			}
		}
	}

	private void UnEquipItem(ItemStateHolder item)
	{
		if (m_Equipped.Contains(item))
		{
			m_Equipped.Remove(item);
			CalculateVisible();
		}
	}

	private void CalculateVisible()
	{
		// Covered items are filtered by ItemType. Example: with e3 Tshirt and e2
		// RashGuardSleeveless equipped, the Tshirt combo hides RashGuardSleeveless, so m_Visible
		// becomes [e3].
		List<ItemType> invisibleLayers = VisibleManager.GetInvisible(m_Equipped);
		m_Visible = new List<ItemStateHolder>();
		for (int i = 0; i < m_Equipped.Count; i++)
		{
			if (invisibleLayers.Contains(m_Equipped[i].Type) == false)
			{
				m_Visible.Add(m_Equipped[i]);
			}
		}
	}


	private void GroupItems(List<ItemStateHolder> items)
	{
		m_ModelNames = new List<string>();
		List<ItemStateHolder> torsoItems = new List<ItemStateHolder>();
		List<ItemStateHolder> legItems = new List<ItemStateHolder>();
		for (int i = 0; i < items.Count; i++)
		{
			// Head-area layers such as Hat or Beard fall into neither group, so they produce no
			// model name.
			switch (items[i].Layer)
			{
				case ItemStateHolder.ItemLayers.InnerLeg:
				case ItemStateHolder.ItemLayers.OuterLeg:
				case ItemStateHolder.ItemLayers.Knee:
				case ItemStateHolder.ItemLayers.Ankle:
				case ItemStateHolder.ItemLayers.ArmourLeg:
				case ItemStateHolder.ItemLayers.Feet:
					legItems.Add(items[i]);
					break;
				case ItemStateHolder.ItemLayers.InnerTorso:
				case ItemStateHolder.ItemLayers.MediumTorso:
				case ItemStateHolder.ItemLayers.OuterTorso:
				case ItemStateHolder.ItemLayers.Hands:
					torsoItems.Add(items[i]);
					break;
			}
		}

		GetTorsoFiles(torsoItems);
		GetLegFiles(legItems);
	}

	/// <summary>
	/// Each torso item's name is its type plus the types of the other torso layers. A medium item
	/// gets the outer then the inner, an inner item gets the outer then the medium, and outer or
	/// Hands items keep only their type. Example: visible Tshirt and GiSleeved give
	/// "tshirt_gisleeved" and "gisleeved". Find returns null for absent layers, and AddToFileName
	/// skips those.
	/// </summary>
	private void GetTorsoFiles(List<ItemStateHolder> items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			ItemStateHolder current = items[i];
			string model = current.Type.ToString();
			ItemStateHolder outer = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.OuterTorso);
			ItemStateHolder med = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.MediumTorso);
			ItemStateHolder inner = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.InnerTorso);

			if (current.Layer == ItemStateHolder.ItemLayers.MediumTorso)
			{
				model = AddToFileName(model, outer, inner);
			}
			else if (current.Layer == ItemStateHolder.ItemLayers.InnerTorso)
			{
				model = AddToFileName(model, outer, med);
			}
			m_ModelNames.Add(model.ToLower());
		}
		// Added after the per-item names even when there are no torso items, in which case it is
		// just "torso".
		GetTorsoSkin(items);
	}

	private void GetTorsoSkin(List<ItemStateHolder> items)
	{
		string model = "Torso";
		ItemStateHolder outer = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.OuterTorso);
		ItemStateHolder med = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.MediumTorso);
		ItemStateHolder inner = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.InnerTorso);

		// Example: GiSleeved outer with RashGuardSleeved inner gives
		// "torso_gisleeved_rashguardsleeved".
		model = AddToFileName(model, outer, med, inner);
		m_ModelNames.Add(model.ToLower());
	}
	
	/// <summary>
	/// Only InnerLeg items gain the OuterLeg suffix. Example: Leggings with Shorts (Shorts does not
	/// hide Leggings) gives "leggings_shorts" and "shorts". Knee, Ankle and ArmourLeg items keep
	/// their bare type.
	/// </summary>
	private void GetLegFiles(List<ItemStateHolder> items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			ItemStateHolder current = items[i];
			string model = current.Type.ToString();
			ItemStateHolder outer = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.OuterLeg);

			if (current.Layer == ItemStateHolder.ItemLayers.InnerLeg)
			{
				model = AddToFileName(model, outer);
			}
			m_ModelNames.Add(model.ToLower());
		}
		GetLegSkin(items);
	}


	/// <summary>
	/// ArmourLeg and Feet are not part of the skin name. Example: only KneeLeft equipped gives
	/// "leg_kneeleft".
	/// </summary>
	private void GetLegSkin(List<ItemStateHolder> items)
	{
		string model = "Leg";
		ItemStateHolder outerLeg = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.OuterLeg);
		ItemStateHolder innerLeg = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.InnerLeg);
		ItemStateHolder knee = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.Knee);
		ItemStateHolder ankle = items.Find(v => v.Layer == ItemStateHolder.ItemLayers.Ankle);

		model = AddToFileName(model, outerLeg, innerLeg, knee, ankle);
		
		m_ModelNames.Add(model.ToLower());
	}	
	private void GetMaterialFiles(List<ItemStateHolder> items)
	{
		m_MaterialNames = new List<string>();
		for (int i = 0; i < items.Count; i++)
		{
			// Example: e3 in Blue gives "e3_blue".
			m_MaterialNames.Add((items[i].Id + "_" + items[i].Colour).ToLower());
		}
	}

	/// <summary>
	/// Suffixes follow argument order, so callers set the order of parts in the name; nulls are
	/// skipped without a separator.
	/// </summary>
	private string AddToFileName(string text, params ItemStateHolder[] items)
	{
		string toReturn = text;
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] != null)
			{
				toReturn += "_" + items[i].Type;
			}
		}
		return toReturn;
	}	
	
	/// <summary>
	/// Fills width*height pixels with one colour; Apply pushes the pixels to the GPU texture.
	/// </summary>
	private Texture2D MakeTex(int width, int height, Color col)
	{
		Color[] pix = new Color[width * height];
		for (int i = 0; i < pix.Length; ++i)
		{
			pix[i] = col;
		}
		Texture2D result = new Texture2D(width, height);
		result.SetPixels(pix);
		result.Apply();
		return result;
    }	
}
