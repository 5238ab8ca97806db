/*
 * Serializable game data type that adds no members to what GameData provides.
 */
using UnityEngine;

[System.Serializable]
public class Location : GameData
{
}
