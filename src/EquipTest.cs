/*
 * Keeps a list of this object's children and drives them from an IMGUI panel. Buttons call
 * EquipAll or RemoveAll on each child's EquipmentTestSplit component, or flip children active and
 * inactive, for all of them or one at a time. Awake collects the children and then switches every
 * child to the split component. AddMen parents a new object from the "Cloner" scene object,
 * rebuilds the list, and renames and re-rotates every child.
 */
using System.Collections.Generic;

using UnityEngine;

using LanbeTia.Unity.Mmaf;

public class EquipTest : MonoBehaviour
{
	/// <summary>
	/// Found by name in Awake; AddMen dereferences it, so a scene without an object named "Cloner"
	/// fails on the first "ADD Men" click.
	/// </summary>
	private GameObject m_Cloner;
	
	/// <summary>
	/// Mirrors child order. Every child must carry both EquipmentTestSplit and
	/// EquipmentTestCombine, or the GetComponent calls here and in OnGUI return null.
	/// </summary>
	private List<GameObject> m_Men;
	private string m_State = string.Empty;
	
	private bool m_ShowStuff;
	


	private void Awake()
	{
		m_Cloner = GameObject.Find("Cloner");

		m_Men = new List<GameObject>();
		for (int i = 0; i < transform.childCount; i++)
		{
			m_Men.Add(transform.GetChild(i).gameObject);
		}

		m_ShowStuff = true;
		// Must run after m_Men is filled, because it loops over the list to switch components.
		EnableSplit();
	}

	private void OnGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Box(m_State + " - " + m_Men.Count);
		if (GUILayout.Button("Toggle Menu"))
		{
			m_ShowStuff = !m_ShowStuff;
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();

		if (GUILayout.Button("ADD Men", GUILayout.MaxHeight(100)))
		{
			AddMen();
		}
		if (GUILayout.Button("EQUIP All", GUILayout.MaxHeight(100)))
		{
			for(int i = 0; i < m_Men.Count; i++)
			{
				m_Men[i].GetComponent<EquipmentTestSplit>().EquipAll();
			}

		}
		if (GUILayout.Button("UNEQUIP All", GUILayout.MaxHeight(100)))
		{
			for(int i = 0; i < m_Men.Count; i++)
			{	
				m_Men[i].GetComponent<EquipmentTestSplit>().RemoveAll();
			}
		}
		if (GUILayout.Button("Toggle All", GUILayout.MaxHeight(100)))
		{
			for(int i = 0; i < m_Men.Count; i++)
			{
				// Each man is flipped on his own, so men hidden one at a time become visible and
				// the rest become hidden.
				m_Men[i].SetActive(!m_Men[i].activeSelf);
			}
		}
		GUILayout.EndHorizontal();
		if (m_ShowStuff)
		{
			for (int i = 0; i < m_Men.Count; i++)
			{
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("HIdE Man " + (i+1), GUILayout.MaxWidth(100), GUILayout.MaxHeight(100)))
				{
					m_Men[i].SetActive(!m_Men[i].activeSelf);
				}
				if (GUILayout.Button("EQUIP Man " + (i+1), GUILayout.MaxWidth(100), GUILayout.MaxHeight(100)))
				{
					m_Men[i].GetComponent<EquipmentTestSplit>().EquipAll();
				}
				if (GUILayout.Button("UNEQUIP Man " + (i+1), GUILayout.MaxWidth(100), GUILayout.MaxHeight(100)))
				{
					m_Men[i].GetComponent<EquipmentTestSplit>().RemoveAll();
				}
				GUILayout.EndHorizontal();
			}
		}
	}

	private void AddMen()
	{
		GameObject man = m_Cloner.Clone();
		man.transform.parent = transform;
		man.transform.localPosition = Vector3.zero;

		// Rebuilt from the children so the new object is included and the names stay in order.
		m_Men = new List<GameObject>();
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject child = transform.GetChild(i).gameObject;
			child.name = "Man " + (i + 1);
			// Spreads the men around the Y axis using integer division: with 7 children, 360 / 7 =
			// 51, so the rotations are 0, 51, ..., 306.
			child.transform.rotation = Quaternion.Euler(new Vector3(0, i * (360 / transform.childCount), 0));
			m_Men.Add(child);
		}
	}
	
	private void EnableSplit()
	{
		m_State = "Split";
		for( int i = 0; i < m_Men.Count; i ++)
		{
			m_Men[i].GetComponent<EquipmentTestSplit>().enabled = true;
			m_Men[i].GetComponent<EquipmentTestCombine>().enabled = false;
		}
	}

	private void EnableCombine()
	{
		m_State = "Combine";
		for( int i = 0; i < m_Men.Count; i ++)
		{
			m_Men[i].GetComponent<EquipmentTestSplit>().enabled = false;
			m_Men[i].GetComponent<EquipmentTestCombine>().enabled = true;
		}
	}
}
