/*
 * Holds a camera position and rotation together with the equipment types or layers it frames. Each
 * filtered constructor starts from the position-and-rotation constructor, which sets both filters
 * to None, and then overwrites one of the two filters.
 */
using UnityEngine;

using System.Collections.Generic;

public class EquipmentCameraLocation
{
    public List<EquipmentLayer> Layers   { get; private set; }
    public List<EquipmentType>  Types    { get; private set; }
    public Quaternion           Rotation { get; private set; }
    public Vector3              Position { get; private set; }

    public EquipmentCameraLocation(Vector3 pos, Quaternion rot, params EquipmentLayer[] layer)
        :this(pos,rot)
    {
        Layers = layer.ToList();
    }

    public EquipmentCameraLocation(Vector3 pos, Quaternion rot, params EquipmentType[] type)
        :this(pos,rot)
    {
        Types = type.ToList();
    }

    public EquipmentCameraLocation(Vector3 pos, Quaternion rot)
    {
        Layers = new List<EquipmentLayer> { EquipmentLayer.None };
        Types  = new List<EquipmentType>  { EquipmentType.None };

        Rotation = rot;
        Position = pos;
    }

    /// <summary>
    /// Example: a Vest whose layer is not FaceTattoo fails a head entry on type, and fails a
    /// FaceTattoo entry on layer, but matches a torso entry. For null, only an entry built from
    /// position and rotation alone succeeds.
    /// </summary>
    public bool Matches(EquipmentProduct product)
    {
        if (product != null)
        {
            if (MatchType(EquipmentType.None)) { return MatchLayer(product.Layer); }

            return MatchType(product.Type);
        }

        return MatchType(EquipmentType.None) && MatchLayer(EquipmentLayer.None);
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
