/*
 * Pairs an animator state name with the equipment types or layers it applies to, and tests
 * products against that filter. Both filtered constructors chain to the name-only one, which sets
 * both lists to None, and then replace one of the two lists.
 */
using System.Collections.Generic;

public class EquipmentAnimation
{
    public List<EquipmentLayer>  Layers    { get; private set; }
    public List<EquipmentType>   Types     { get; private set; }
    public string                AnimationName { get; private set; }

    public EquipmentAnimation(string animName, params EquipmentLayer[] layer)
        : this(animName)
    {
        Layers = layer.ToList();
    }

    public EquipmentAnimation(string animName, params EquipmentType[] type)
        : this(animName)
    {
        Types = type.ToList();
    }

    public EquipmentAnimation(string animName)
    {
        Layers = new List<EquipmentLayer> { EquipmentLayer.None };
        Types  = new List<EquipmentType>  { EquipmentType.None };

        AnimationName = animName;
    }

    /// <summary>
    /// A type-based entry compares the product's type, while an entry whose types hold None
    /// compares the product's layer instead. A null product matches only a name-only entry, where
    /// both lists are None.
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
