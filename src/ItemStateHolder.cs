/// <summary>
/// Describes one clothing item by id, colour, size, layer and type, all set once in the
/// constructor. Layer drives the one-item-per-layer rule and the torso/leg grouping, while Type
/// drives which items hide others.
/// </summary>
public class ItemStateHolder
{
	public enum ItemLayers
	{
		Hat,
		Hair,
		Head,
		Beard,
		FaceAccessory,
		InnerTorso,
		MediumTorso,
		OuterTorso,
		Hands,
		InnerLeg,
		OuterLeg,
		Knee,
		Ankle,
		ArmourLeg,
		Feet,
	}
	public enum BodySize
	{
		Small,
		Medium,
		Large,
	}	
	public enum ClothColour
	{
		Red,
		Blue,
		Green,
	}
	public ItemStateHolder(string id, ClothColour colour, BodySize size, ItemLayers layer, ItemType type)
	{
		Id = id;
		Colour = colour;
		Size = size;
		Layer = layer;
		Type = type;
	}
	public string Id { get; private set; }
	public ClothColour Colour { get; private set; }
	public BodySize Size { get; private set; }
	public ItemLayers Layer { get; private set; }
	public ItemType Type { get; private set; }
}
