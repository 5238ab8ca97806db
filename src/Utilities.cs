/*
 * Static helpers for loading and cloning prefabs from Resources, loading JSON, reading enum
 * members by reflection, producing random values and circle positions, building layer masks,
 * creating enum-keyed dictionaries and drawing debug arrows.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using LanbeTia.Unity.Json;

using Random = UnityEngine.Random;

public static class Utilities
{
    public static GameObject Clone(string filePath)
    {
        return Clone(Resources.Load<GameObject>(filePath));
    }

    public static T Clone<T>(string filePath) where T : Component
    {
        return Clone<T>(Resources.Load<GameObject>(filePath));
    }

    /// <summary>
    /// Instantiate renames the copy with a "(Clone)" suffix, so the original name is restored.
    /// </summary>
    public static GameObject Clone(GameObject original)
    {
        GameObject clone = (GameObject)GameObject.Instantiate(original);
        clone.name = original.name;
        return clone;
    }
    
    public static T Clone<T>(GameObject original) where T : Component
    {
        GameObject clone = (GameObject)GameObject.Instantiate(original);
        clone.name = original.name;
        return clone.GetSafeComponent<T>();
    }

    public static void CreateFolder(string path)
    {
        // The path is treated as a file path and only its directory is created, e.g. "a/b/c.txt"
        // creates "a/b".
        path = Path.GetDirectoryName(path);
        if (!Directory.Exists(path)) Directory.CreateDirectory(path);
    }

    public static JsonObject LoadJson(string filepath)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(filepath);
        return JsonDecoder.Decode(textAsset.text);
    }

    public static bool IsEnum<T>(string value)
    {
        // Checks a member name, not a numeric value, and the match is case-sensitive.
        return Enum.IsDefined(typeof(T), value);
    }

    public static List<T> GetValues<T>()
    {
        // T must be the enum type itself for the array cast to succeed.
        return new List<T>(Enum.GetValues(typeof(T)) as T[]);
    }

    public static List<string> GetNames<T>()
    {
        return new List<string>(Enum.GetNames(typeof(T)));
    }

    public static int GetCount<T>()
    {
        return GetValues<T>().Count;
    }

    public static List<Type> GetBaseTypes(Type type)
    {
        List<Type> baseTypes = new List<Type>();

        for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            baseTypes.Add(baseType);

        return baseTypes;
    }

    public static int GetRandom(int min, int max)
    {
        // Unity's integer Range excludes max, so (0, 3) yields 0, 1 or 2; the float overloads
        // include max.
        return Random.Range(min, max);
    }

    public static float GetRandom(float min, float max)
    {
        return Random.Range(min, max);
    }

    public static double GetRandom(double min, double max)
    {
        // The bounds and result go through float, so precision is limited to float's.
        return Random.Range((float)min, (float)max);
    }

    public static bool GetRandomBool()
    {
        return GetRandomBool(50);
    }

    public static bool GetRandomBool(int chanceForTrue)
    {
        // GetRandom(0, 100) yields 0 to 99, so a chance of 30 is true for 30 of the 100 values; 0
        // or less is never true and 100 or more is always true.
        return GetRandom(0, 100) < chanceForTrue;
    }

    public static T GetRandomElement<T>(params T[] list)
    {
        // The exclusive upper bound keeps the index in range; an empty input fails at the
        // indexing.
        return list[GetRandom(0, list.Length)];
    }

    public static T GetRandomElement<T>(List<T> list)
    {
        return list[GetRandom(0, list.Count)];
    }

    public static Vector2 RandomOnUnitCircle()
    {
        float angle = GetRandom(0.0f, Mathf.PI * 2.0f);

        float x = Mathf.Cos(angle);
        float y = Mathf.Sin(angle);

        return new Vector2(x, y);
    }

    public static Vector2 UnitOnEqualSpacedCircle(int numberOfObjects, int objectNumber)
    {
        // Spaces the objects evenly from angle 0, e.g. 4 objects and object 1 give an angle of π/2
        // and the point (0, 1).
        float angle = Mathf.PI * 2.0f / numberOfObjects * objectNumber;

        float x = Mathf.Cos(angle);
        float y = Mathf.Sin(angle);

        return new Vector2(x, y);
    }
    
    public static int CreateLayerMask(params int[] layers)
    {
        int mask = 0;

        for (int i = 0; i < layers.Length; i++)
            mask |= 1 << layers[i];

        return mask;
    }

    public static Dictionary<K, V> FillWithEnum<K, V>()
    {
        return FillWithEnum<K, V>(default(V));
    }
    
    public static Dictionary<K, V> FillWithEnum<K, V>(V defaultValue)
    {
        List<K> enums = GetValues<K>();
        Dictionary<K, V> dict = new Dictionary<K, V>(enums.Count);
        
        // Members named "None" are left out; FillWithAllEnum keeps them.
        for (int i = 0; i < enums.Count; i++)
            if (enums[i].ToString() != "None")
                dict.Add(enums[i], defaultValue);

        return dict;
    }

    public static Dictionary<K, V> FillWithAllEnum<K, V>()
    {
        List<K> enums = GetValues<K>();
        Dictionary<K, V> dict = new Dictionary<K, V>(enums.Count);
        
        for (int i = 0; i < enums.Count; i++)
            dict.Add(enums[i], default(V));

        return dict;
    }

    public static void DrawArrow(Vector3 start, Vector3 end, float duration)
    {
        DrawArrow(start, end, duration, Color.cyan);
    }

    public static void DrawArrow(Vector3 start, Vector3 end, float duration, Color colour)
    {
        // The tick's direction is the cross product of the two points taken as position vectors,
        // 0.25 long; when they are parallel, e.g. start at the origin, it is zero and the tick has
        // no length.
        Vector3 v3 = Vector3.Cross(start, end).normalized * 0.25f;

        Debug.DrawLine(start, end, colour, duration);
        Debug.DrawLine(end - v3, end + v3, colour, duration);
    }
}
