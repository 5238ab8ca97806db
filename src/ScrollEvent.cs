/*
 * A serializable event carrying ScrollData: a position on the scroll axis and its change from the
 * previous position.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class ScrollEvent : UnityEvent<ScrollData> {}

public class ScrollData
{
	public ScrollData(float abs, float d)
	{
		Absolute = abs;
		Delta = d;
	}
	
	public float Absolute {get; private set; }
	public float Delta { get; private set; }
}
