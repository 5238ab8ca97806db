/*
 * Maps each decoration type to a prefab set in the inspector and looks it up by a decoration's
 * Type.
 */
using System;
using UnityEngine;

public class MapDecorationHolder : MonoBehaviour
{
	[Serializable]
	private class MapDecorationMap : Map<DecorationType, GameObject> {}

	[SerializeField]
	private MapDecorationMap m_DecorationMap;

	public GameObject GetPrefab(MapDecoration decoration)
	{
		return m_DecorationMap[decoration.Type];
	}
}
