/*
 * Unity component recording an assigned EquipmentProduct and an active flag, each writable only
 * through its own method.
 */
namespace LanbeTia.Unity.Mmaf
{
	using UnityEngine;

	public class EquipmentObject : MonoBehaviour
	{
		public EquipmentProduct Product { get; private set; }
		public bool Active { get; private set; }

		public void SetProduct(EquipmentProduct product)
		{
			this.Product = product;
		}

		public void ToggleActive(bool active)
		{
			this.Active = active;
		}
	}
}
