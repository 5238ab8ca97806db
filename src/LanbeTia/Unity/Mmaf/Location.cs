/*
 * A serializable game data entry with no members of its own; teams look up locations by id.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class Location : GameData
    {
    }
}
