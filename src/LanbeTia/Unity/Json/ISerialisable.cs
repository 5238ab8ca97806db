namespace LanbeTia.Unity.Json
{
	/// <summary>
	/// An object that writes itself out as JSON.
	/// </summary>
	public interface ISerialisable
	{
		JsonObject Serialise();
	}
}
