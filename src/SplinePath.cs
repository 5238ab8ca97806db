using System.Collections.Generic;
using UnityEngine;

public class SplinePath : MonoBehaviour
{
	public const string PositionName = "Position";
	public const string LookAtName = "LookAt";
	
	BezierSpline m_Position;
	BezierSpline m_LookAt;
	
	[SerializeField]
	List<PathEvent> m_Events = new List<PathEvent>();

	/// <summary>
	/// Derived classes call base.Awake() if they implement this method themselves
	/// </summary>
	protected virtual void Awake()
	{
		BuildPath();
	}

	/// <summary>
	/// Gets the duration.
	/// </summary>
	/// <returns>The duration.</returns>
	public float GetDuration()
	{
		// The longer of the two splines sets the path length; the shorter one holds its end while
		// the longer finishes.
		return MathsExtensions.Max(m_Position.Duration, m_LookAt.Duration);
	}
	
	/// <summary>
	/// Begins a clip given starting path.
	/// </summary>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	/// <param name="target">Target.</param>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="callback">Callback.</param>
	public void Begin<T>(T target, float start, float end, System.Action callback = null) where T : MonoBehaviour, ILateUpdate
	{	
		// Stops running tweens so two paths never drive the target at once.
		target.StopAllTweens();

		// scale from normalised value to raw time range
		float duration = GetDuration();
		start *= duration;
		// For example, with duration 2, start 0.25 and end 1 become 0.5 and 2.
		end *= duration;

		target.SetPosition(m_Position.Sample(start));
		target.SetLookAt(m_LookAt.Sample(start));

		float lastTime = start;
		// Tween length equals the raw time span, so playback runs at one unit of path time per
		// second.
		float diff = Mathf.Abs(end - start);

		var tween = target.Create<ValueTween>(diff, callback);
		tween.Initialise(start, end, time =>
		{
			if(target == null)
			{
				Debug.Log("Target in begin path == null");
			}
			target.SetPosition(m_Position.Sample(time));
			target.SetLookAt(m_LookAt.Sample(time));
			// Events fire for the span since the previous step, so each fires once per crossing
			// even when frames skip over its time.
			TriggerEvents(end >= start, lastTime, time);
			lastTime = time;
		});
	}

	/// <summary>
	/// Samples the path at the given time, interpolates the look target, and then
	/// notifies the hooked up behaviour about the sample.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="time">Time.</param>
	public void Sample(ILateUpdate target, float time)
	{
		var sample = Sample(time);
		target.SetPosition(sample.Position);
		target.SetLookAt(sample.LookAt);
	}

	/// <summary>
	/// Gets a sample of the path at the given time.
	/// </summary>
	/// <returns>The sample.</returns>
	/// <param name="time">Time.</param>
	public PathSample Sample(float time)
	{
		return new PathSample(m_Position.Sample(time), m_LookAt.Sample(time));
	}

	/// <summary>
	/// Registers a callback to the event
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="callback">Callback.</param>
	public void RegisterEvent(string name, System.Action callback)
	{
		// Unknown event names are ignored silently.
		var evt = m_Events.Find(e => e.Name == name);
		if(evt != null)
		{
			evt.AddHandler(callback);
		}
	}

	/// <summary>
	/// Clears the callbacks for the event.
	/// </summary>
	/// <param name="name">Name.</param>
	public void ClearEvent(string name)
	{
		var evt = m_Events.Find(e => e.Name == name);
		if(evt != null)
		{
			evt.ClearHandler();
		}
	}

	/// <summary>
	/// Builds the path from the child components.
	/// </summary>
	public void BuildPath()
	{
		m_Position = transform.FindComponent<BezierSpline>(PositionName);
		m_LookAt = transform.FindComponent<BezierSpline>(LookAtName);
	}
	
	/// <summary>
	/// Resets the path to a default position.
	/// </summary>
	public void Reset()
	{
		// Position and look-at splines are offset on opposite sides of x so the camera looks
		// across.
		ResetSpline(PositionName, -20f);
		ResetSpline(LookAtName, 20f);
	}
	
	/// <summary>
	/// Triggers the events between the two times.
	/// </summary>
	/// <param name="forwards">If set to <c>true</c> forwards.</param>
	/// <param name="last">Last.</param>
	/// <param name="time">Time.</param>
	private void TriggerEvents(bool forwards, float last, float time)
	{
		float min = forwards ? last : time;
		float max = forwards ? time : last;

		foreach(var evt in m_Events)
		{
			if(evt.MatchesDirection(forwards))
			{
				float t = evt.Time;
				// Half-open range: an event exactly at the start time does not fire, but one at
				// the end does.
				if(t > min && t <= max)
				{
					evt.Trigger();
				}
			}
		}
	}

	/// <summary>
	/// Resets both control point splines.
	/// </summary>
	/// <param name="name">Name of spline.</param>
	/// <param name="xOffset">Offset value on x-axis.</param>
	private void ResetSpline(string name, float xOffset)
	{
		var spline = transform.FindComponent<BezierSpline>(name);
		// Only missing splines are created; existing ones keep their points.
		if(spline == null)
		{
			spline = transform.CreateChild<BezierSpline>(name);
			spline.Reset();

			// add an x offset to path in range
			for(int i = 0; i < spline.PointCount; i += 3)
			{
				var point = spline.GetControlPoint(i);
				point.x = xOffset;

				// update point with offset
				spline.SetControlPoint(i, point);
			}
		}
	}
}

/// <summary>
/// A result of the user sampling a path.
/// </summary>
public class PathSample
{
	public PathSample(Vector3 pos, Vector3 look)
	{
		// Look and position must differ, otherwise the look direction is zero.
		Rotation = Quaternion.LookRotation(look - pos, Vector3.up);
		Position = pos;
		LookAt = look;
	}

	/// <summary>
	/// Gets the rotation.
	/// </summary>
	/// <value>The rotation.</value>
	public Quaternion Rotation { get; private set; }
	
	/// <summary>
	/// Gets the position.
	/// </summary>
	/// <value>The position.</value>
	public Vector3 Position { get; private set; }
	
	/// <summary>
	/// Gets the look at.
	/// </summary>
	/// <value>The look at.</value>
	public Vector3 LookAt { get; private set; }
}
