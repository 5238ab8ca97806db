/// <summary>
/// Singleton whose instance depends on the platform: T is the abstract service and the manager
/// that derives from this picks the implementation with SetInstance. Instance is null until then.
/// </summary>
public abstract class DependantSingleton<T> where T : class
{
	/// <summary>
	/// There is one instance for each closed generic type T.
	/// </summary>
	static private T m_Instance = null;

	/// <summary>
	/// Gets the instance set by SetInstance.
	/// </summary>
	static public T Instance
	{
		get { return m_Instance; }
	}

	/// <summary>
	/// Creates the implementation TImpl through its public parameterless constructor and makes it
	/// the instance, replacing any earlier one.
	/// </summary>
	static public void SetInstance<TImpl>() where TImpl : T, new()
	{
		m_Instance = new TImpl();
	}
}
