using UnityEngine;

[System.Serializable]
public class PathEvent
{
	private enum PathDirection
	{
		Both,
		Forward,
		Backward
	}

	[SerializeField]
	string m_Name = "eventName";

	[SerializeField]
	PathDirection m_Direction;

	[SerializeField]
	float m_Time;

	System.Action m_Callback = () => { };

	/// <summary>
	/// Gets the name of the event.
	/// </summary>
	/// <value>The name of the event.</value>
	public string Name
	{
		get
		{
			return m_Name;
		}
	}

	/// <summary>
	/// Gets the time the event should be triggered.
	/// </summary>
	/// <value>The time.</value>
	public float Time
	{
		get
		{
			return m_Time;
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="PathEvent"/> class.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="time">Time.</param>
	public PathEvent(string name, float time)
	{
		m_Name = name;
		m_Time = time;
	}

	/// <summary>
	/// Checks whether the specified forwards matches the event.
	/// </summary>
	/// <returns><c>true</c>, if the direction matches, <c>false</c> otherwise.</returns>
	/// <param name="forwards">If set to <c>true</c> forwards.</param>
	public bool MatchesDirection(bool forwards)
	{
		if(m_Direction == PathDirection.Both)
		{
			return true;
		}

		if(m_Direction == PathDirection.Forward)
		{
			if(forwards)
			{
				return true;
			}
		}

		// Forward matches only forward movement, Backward only backward, and Both either way.
		return m_Direction == PathDirection.Backward && !forwards;
	}

	/// <summary>
	/// Adds the callback to the event.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void AddHandler(System.Action callback)
	{
		// The callback starts as an empty delegate, so adding and removing never leave it null.
		m_Callback += callback;
	}

	/// <summary>
	/// Removes the callback from the event.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void RemoveHandler(System.Action callback)
	{
		m_Callback -= callback;
	}

	/// <summary>
	/// Removes all callbacks.
	/// </summary>
	public void ClearHandler()
	{
		// Reset to an empty delegate rather than null, so Trigger needs no check.
		m_Callback = () => { };
	}

	/// <summary>
	/// Trigger the event's callbacks.
	/// </summary>
	public void Trigger()
	{
		m_Callback.AttemptInvoke();
	}
}
