/*
 * A camera position and rotation tagged with equipment layers or types; Matches tells whether a
 * product should use this pose.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
  public class EquipmentCameraLocation
  {
    public List<EquipmentLayer> Layers { get; private set; }

    public List<EquipmentType> Types { get; private set; }

    public Quaternion Rotation { get; private set; }

    public Vector3 Position { get; private set; }

    /// <summary>
    /// Each params overload fills one list and leaves the other as the single None set by the
    /// two-argument constructor.
    /// </summary>
    public EquipmentCameraLocation(Vector3 pos, Quaternion rot, params EquipmentLayer[] layer) : this(pos, rot)
    {
      Layers = layer.ToList();
    }

    public EquipmentCameraLocation(Vector3 pos, Quaternion rot, params EquipmentType[] type) : this(pos, rot)
    {
      Types = type.ToList();
    }

    public EquipmentCameraLocation(Vector3 pos, Quaternion rot)
    {
      Layers = new List<EquipmentLayer> { EquipmentLayer.None };
      Types = new List<EquipmentType> { EquipmentType.None };
      Rotation = rot;
      Position = pos;
    }

    public bool Matches(EquipmentProduct product)
    {
      if (product == null)
        return MatchType(EquipmentType.None) && MatchLayer(EquipmentLayer.None);

      // If Types contains None, the location matches by layer, otherwise by type; a null product
      // matches only when both lists contain None.
      return MatchType(EquipmentType.None) ? MatchLayer(product.Layer) : MatchType(product.Type);
    }

    private bool MatchLayer(EquipmentLayer layer)
    {
      return Layers.Contains(layer);
    }

    private bool MatchType(EquipmentType type)
    {
      return Types.Contains(type);
    }
  }
}
