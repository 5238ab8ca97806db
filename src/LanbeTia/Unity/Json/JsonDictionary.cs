using System.Collections.Generic;

namespace LanbeTia.Unity.Json
{
	/// <summary>
	/// The members of a JSON object by key, for building one with a collection initialiser.
	/// </summary>
	public class JsonDictionary : Dictionary<string, JsonObject>
	{
	}
}
