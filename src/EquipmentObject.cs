/*
 * Stores an assigned equipment product and an active flag, each changed only through its method.
 */
using UnityEngine;

public class EquipmentObject : MonoBehaviour
{
  public EquipmentProduct Product { get; private set; }
  public bool Active { get; private set; }

  public void SetProduct(EquipmentProduct product)
  {
    Product = product;
  }

  public void ToggleActive(bool active)
  {
    this.Active = active;
  }
}
