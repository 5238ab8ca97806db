/*
 * Unity component holding an inspector-set auto-equip flag and a list of item strings; Start
 * checks the flag.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System.Collections.Generic;
	using UnityEngine;


	public class AutoEquipper : MonoBehaviour
	{
		[SerializeField]
		bool m_AutoEquip;
		[SerializeField] 
		List<string> m_Items;

		void Start () 
		{
			
			if (m_AutoEquip)
			{
			}

		}

	}
}
