/*
 * Per-character component driven by EquipTest's buttons and by held keypad keys. Keys 0 to 2 call
 * RemoveAll and key 3 calls EquipAll on every frame they are held. EquipAll calls RemoveAll first.
 */
using System.Collections.Generic;

using UnityEngine;

public class EquipmentTestSplit : MonoBehaviour
{	
	/// <summary>
	/// Assigned in the inspector; both public methods read its Count.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_Clothes;

	private void Awake()
	{
	}
	
	private void Update()
	{
		if (Input.GetKey(KeyCode.Keypad0))
		{
			RemoveAll();
		}
		if (Input.GetKey(KeyCode.Keypad1))
		{
			RemoveAll();
		}
		if (Input.GetKey(KeyCode.Keypad2))
		{
			RemoveAll();
		}
		if (Input.GetKey(KeyCode.Keypad3))
		{
			EquipAll();
		}
	}

	public void EquipAll()
	{
		RemoveAll();
		for (int i = 0; i < m_Clothes.Count; i++)
		{
		}
	}

	public void RemoveAll()
	{
		for (int i = 0; i < m_Clothes.Count; i++)
		{
		}
	}
}
