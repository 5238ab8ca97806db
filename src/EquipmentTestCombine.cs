/*
 * Component that EquipTest switches off in split mode. Start calls RemoveAll, and it calls
 * RemoveAll again on every frame that keypad 0 to 3 is held, because GetKey reports held keys.
 */
using UnityEngine;

public class EquipmentTestCombine : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Shirt;
	
	[SerializeField]
	private GameObject m_Hoody;

	[SerializeField]
	private GameObject m_Combine;

	private void Awake()
	{
	}

	private void Start()
	{
		RemoveAll();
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
			RemoveAll();
		}
	}

	public void RemoveAll()
	{
	}
}
