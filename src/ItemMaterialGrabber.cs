/*
 * Holds a model name, body part and product together; IsHead reports true only for products on the
 * beard equipment layer.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ItemMaterialGrabber
{
    public string ModelName { get; set; }
    public BodyPart Part { get; set; }
    public BrowseableVariant Product { get; set; }

    public ItemMaterialGrabber(string model, BodyPart part, BrowseableVariant product)
    {
        ModelName = model;
        Part = part;
        Product = product;
    }
    public bool IsHead()
    {
        // Reads Product.Equipment, so Product must be set before this is called.
        if(Product.Equipment.Layer == EquipmentLayer.Beard)
            return true;

        return false;
    }
    
}
