/*
 * Delegate taking a MonoBehaviour host, a Sprite callback and a string suffix, returning nothing.
 */
using System;
using UnityEngine;

public delegate void SpriteLoader(MonoBehaviour host, Action<Sprite> callback, string suffix);
