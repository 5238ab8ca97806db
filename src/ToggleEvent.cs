/*
 * A serializable event carrying a boolean, usable from the inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class ToggleEvent : UnityEvent<bool> {}
