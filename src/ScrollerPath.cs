using UnityEngine;
using System.Collections.Generic;

public class ScrollerPath : SplinePath
{
	/// <summary>
	/// Gets the hotspot markers located along the path.
	/// </summary>
	/// <value>The hotspots.</value>
	public List<HotspotMarker> Hotspots { get; private set; }

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Hotspots = transform.FindComponents<HotspotMarker>("Hotspots");
		// Each marker's canvas gets the main camera so world-space input and rendering use it;
		// markers must have a Canvas child.
		for(int i = 0; i < Hotspots.Count; i++)
		{
			if(Hotspots[i] != null)
			{
				var canvas = Hotspots[i].GetComponentInChildren<Canvas>();
				canvas.worldCamera = CameraMan.Instance.MainCam;
			}
		}
	}

	void Start()
	{

	}
	/// <summary>
	/// Gets the closest hotspot position to the input.
	/// </summary>
	/// <returns>The closest hotspot.</returns>
	/// <param name="current">Current.</param>
	public HotspotMarker GetClosestHotspot(float current)
	{
		// If there are no hotspots the index stays invalid and the lookup below throws.
		int index = int.MinValue;
		float distance = float.MaxValue;
		for(int i = 0; i < Hotspots.Count; i++)
		{
			float temp = Mathf.Abs(Hotspots[i].Time - current);
			// Strict comparison keeps the earlier hotspot on ties.
			if(distance > temp)
			{
				distance = temp;
				index = i;
			}
		}

		return Hotspots[index];
	}
}
