/*
 * Convenience overloads for creating and stopping Tween components. Each Create overload fills in
 * Linear ease or a null callback and forwards to Tween.Create. Component overloads delegate to the
 * component's GameObject, so tweens are attached to that object.
 */
using System;
using UnityEngine;

public static class TweenExtensions
{
    private const EaseType DefaultEase = EaseType.Linear;

    public static T Create<T>(this GameObject go, float duration, EaseType ease, Action callback) where T : Tween
    {
        return Tween.Create<T>(go, duration, ease, callback);
    }

    public static T Create<T>(this GameObject go, float duration, Action callback) where T : Tween
    {
        return go.Create<T>(duration, DefaultEase, callback);
    }

    public static T Create<T>(this GameObject go, float duration, EaseType ease) where T : Tween
    {
        return go.Create<T>(duration, ease, null);
    }

    public static T Create<T>(this GameObject go, float duration) where T : Tween
    {
        return go.Create<T>(duration, DefaultEase, null);
    }


    public static void StopTweens<T>(this GameObject go) where T : Tween
    {
        // GetComponents<T> includes subclasses of T, so every matching tween on this object is
        // stopped, not only those of exactly type T.
        go.GetComponents<T>().ToList().ForEach(t =>
        {
            t.Stop();
        });
    }

    /// <summary>
    /// Passing Tween as T makes this stop every tween type on the object.
    /// </summary>
    public static void StopAllTweens(this GameObject go)
    {
        go.StopTweens<Tween>();
    }
    
    /// <summary>
    /// The tween is added to the component's GameObject, not tied to the component itself.
    /// </summary>
    public static T Create<T>(this Component component, float duration, EaseType ease, Action callback) where T : Tween
    {
        return component.gameObject.Create<T>(duration, ease, callback);
    }
    
    public static T Create<T>(this Component component, float duration, Action callback) where T : Tween
    {
        return component.Create<T>(duration, DefaultEase, callback);
    }
    
    public static T Create<T>(this Component component, float duration, EaseType ease) where T : Tween
    {
        return component.Create<T>(duration, ease, null);
    }
    
    public static T Create<T>(this Component component, float duration) where T : Tween
    {
        return component.Create<T>(duration, DefaultEase, null);
    }
    
    public static void StopTweens<T>(this Component component) where T : Tween
    {
        component.gameObject.StopTweens<T>();
    }

    public static void StopAllTweens(this Component component)
    {
        component.gameObject.StopAllTweens();
    }
}
