namespace LanbeTia.Unity.Json
{
	/// <summary>
	/// An object that reads itself back from JSON; the reverse of ISerialisable.
	/// </summary>
	public interface IDeserialisable
	{
		void Deserialise(JsonObject json);
	}
}
