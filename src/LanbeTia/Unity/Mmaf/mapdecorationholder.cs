/*
 * Looks up a decoration's prefab by its type in a serialised type-to-prefab map edited in the
 * Inspector.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class MapDecorationHolder : MonoBehaviour
    {
        [SerializeField]
        MapDecorationMap m_DecorationMap;

        public GameObject GetPrefab(MapDecoration decoration)
        {
            return m_DecorationMap[decoration.Type];
        }

        [Serializable]
        class MapDecorationMap : Map<DecorationType, GameObject> { }
    }
}
