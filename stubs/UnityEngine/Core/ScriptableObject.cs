// Engine stand-in (written from the game's calls): UnityEngine.ScriptableObject, a data asset.
// Loaded ones are filled from their JSON file by Resources; Awake and OnEnable are sent on creation.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {

        /// <summary>Sends Awake and OnEnable, as the engine does when the object is made or loaded.</summary>
        internal static void Created(ScriptableObject so)
        {
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
        }
    }
}
