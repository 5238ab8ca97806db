/*
 * Bundles a model name, a body part and an equipment variant. IsHead is true only when the variant
 * sits on the beard layer.
 */
namespace LanbeTia.Unity.Mmaf
{
	public class ItemMaterialGrabber
	{
		public ItemMaterialGrabber(string model, BodyPart part, EquippableVariant product)
		{
			ModelName = model;
			this.Part = part;
			this.Product = product;
		}

		public string ModelName { get; set; }
		public BodyPart Part { get; set; }
		public EquippableVariant Product { get; set; }

		public bool IsHead()
		{
			return Product.Layer == EquipmentLayer.Beard;
		}
	}
}
