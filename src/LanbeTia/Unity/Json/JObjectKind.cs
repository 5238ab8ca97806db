namespace LanbeTia.Unity.Json
{
	/// <summary>
	/// The kind of value a JsonObject holds, one per JSON value type.
	/// </summary>
	public enum JObjectKind
	{
		Null,
		Object,
		Array,
		String,
		Number,
		Boolean
	}
}
