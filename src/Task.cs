using System;
using UnityEngine;

/// <summary>
/// Task.
/// </summary>
public class Task
{
	/// <summary>
	/// Callback to invoke when all required tasks are complete.
	/// </summary>
	Action m_Callback;

	/// <summary>
	/// Counter for current task.
	/// </summary>
	int m_Current = 0;

	/// <summary>
	/// The total number of required tasks.
	/// </summary>
	int m_Count;

	/// <summary>
	/// Object intiatiating task chains.
	/// </summary>
	UnityEngine.Object m_Context;

	/// <summary>
	/// Identifier of this task chain.
	/// </summary>
	string m_Id;

	/// <summary>
	/// Initializes a new instance of the <see cref="Task"/> class.
	/// </summary>
	/// <param name='count'>
	/// Count.
	/// </param>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	public Task(int count, Action callback, string id = null, UnityEngine.Object context = null)
	{
		// A zero count runs the callback at once and stores no fields, so a later Increment never
		// reaches the callback.
		if (count == 0)
		{
			callback.AttemptInvoke();

			return;
		}

		m_Callback = callback;
		m_Count = count;
		m_Context = context;
		m_Id = id;
	}

	/// <summary>
	/// Increment this instance.
	/// </summary>
	public void Increment()
	{
		m_Current++;

		// Logs only when an id or a context was given; the id takes precedence.
		if(m_Id != null)
			Debug.Log("Count is: " + m_Current + ". Max is: " + m_Count + ".\nOn " + m_Id, m_Context);
		else if(m_Context != null)
			Debug.Log("Count is: " + m_Current + ". Max is: " + m_Count + ".\nOn " + m_Context.name + ", " + m_Context.GetType().Name, m_Context);

		// Fires only on exact equality, so the callback runs once and increments past the count do
		// nothing.
		if (m_Current == m_Count)
		{
			if(m_Id != null)
				Debug.Log("Calling callback on " + m_Id + "\n" + m_Callback, m_Context);
			else if(m_Context != null)
				Debug.Log("Calling callback on " + m_Context.name + ", " + m_Context.GetType().Name + "\n" + m_Callback, m_Context);

			m_Callback.AttemptInvoke();
		}
	}
}
