/*
 * Converts between game values and JsonObject trees. The ToJson overloads wrap primitives, lists
 * and dictionaries, and call Serialise on ISerialisable types. The deserialisation helpers read a
 * JsonObject back into typed objects, lists and dictionaries, by index for arrays and by key for
 * objects. Dictionary keys are written with ToString and read back through ParseEnum.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;

public static class UnityJsonExtensions {

    public static JsonObject ParseJson(this string text) {
        return JsonDecoder.Decode(text);
    }

    #region Serialisation

    public static JsonObject ToJson(this Dictionary<string, JsonObject> value) {
        return new JsonObject(value);
    }

    public static JsonObject ToJson(this List<JsonObject> value) {
        return new JsonObject(value);
    }

    public static JsonObject ToJson(this string value) {
        return new JsonObject(value);
    }

    public static JsonObject ToJson(this double value) {
        return new JsonObject(value);
    }

    public static JsonObject ToJson(this float value) {
        // Widened to double, so a float such as 0.1f is stored as 0.100000001490116.
        return new JsonObject((double)value);
    }

    public static JsonObject ToJson(this bool value) {
        return new JsonObject(value);
    }

    public static JsonObject ToJson(this long value) {
        return new JsonObject(value);
    }

    public static JsonObject ToJson(this int value) {
        return new JsonObject(value);
    }

    public static JsonObject ToJson<T>(this T obj) where T : ISerialisable {
        return obj.Serialise();
    }

    public static JsonObject ToJson<T>(this List<T> list) where T : ISerialisable {
        // Items become a JSON array in list order, each through its own Serialise; the loops below
        // do the same for strings, bools and ints.
        var converted = new List<JsonObject>();
        for(var i = 0; i < list.Count; i++) {
            converted.Add(list[i].ToJson());
        }
        return converted.ToJson();
    }

    public static JsonObject ToJson(this List<string> list) {
        var converted = new List<JsonObject>();
        for(var i = 0; i < list.Count; i++) {
            converted.Add(list[i].ToJson());
        }
        return converted.ToJson();
    }

    public static JsonObject ToJson(this List<bool> list) {
        var converted = new List<JsonObject>();
        for (var i = 0; i < list.Count; i++) {
            converted.Add(list[i].ToJson());
        }
        return converted.ToJson();
    }

    public static JsonObject ToJson(this List<int> list) {
        var converted = new List<JsonObject>();
        for (var i = 0; i < list.Count; i++) {
            converted.Add(list[i].ToJson());
        }
        return converted.ToJson();
    }

    public static JsonObject ToJson<T>(this Dictionary<T, int> dict) {
        var converted = new Dictionary<string, JsonObject>();
        foreach (var key in dict.Keys) {
            // Keys are written with ToString, so an enum key Red becomes "Red"; two keys whose
            // text is equal make Add throw.
            converted.Add(key.ToString(), dict[key].ToJson());
        }
        return converted.ToJson();
    }

    public static JsonObject ToJson<T>(this Dictionary<T, JsonObject> dict) {
        var converted = new Dictionary<string, JsonObject>();
        foreach (var key in dict.Keys) {
            converted.Add(key.ToString(), dict[key]);
        }
        return converted.ToJson();
    }

    public static JsonObject ToJson<T, U>(this Dictionary<T, U> dict) {
        var converted = new Dictionary<string, JsonObject>();
        foreach (var key in dict.Keys) {
            // Values are stored as their ToString text, so enum values are saved as names for
            // ToEnumEnumDict to read back from String. C# picks the more specific Dictionary<T,
            // int> overload over this one, and the non-generic Dictionary<string, int> overload
            // over both.
            converted.Add(key.ToString(), dict[key].ToString().ToJson());
        }
        return converted.ToJson();
    }

    public static JsonObject ToJson(this Dictionary<string, int> dict) {
        var converted = new Dictionary<string, JsonObject>();
        foreach (var key in dict.Keys) {
            converted.Add(key, dict[key].ToJson());
        }
        return converted.ToJson();
    }

    #endregion
    #region Deserialisation

    public static void Try(this JsonObject json, string key, Action<JsonObject> onFound) {
        // onFound runs only when the key is present, so a missing field leaves whatever the caller
        // would have set untouched.
        if(json.Contains(key)) {
            onFound(json[key]);
        }
    }

    public static T To<T>(this JsonObject json) where T : IDeserialisable, new() {
        // default(T) is null for a class, so a new T is made. For a struct it is a zeroed value,
        // which is not null, and that value is what gets filled.
        var val = default(T);
        if(val == null) {
            val = new T();
        }
        val.Deserialise(json);
        return val;
    }

    public static List<T> ToList<T>(this JsonObject json) where T : IDeserialisable, new() {
        // json is read as an array by index, and each element goes through To<T>.
        var count = json.Count;
        var list = new List<T>(count);
        for (var i = 0; i < count; i++) {
            list.Add(json[i].To<T>());
        }
        return list;
    }

    public static List<int> ToListInt(this JsonObject json) {
        var count = json.Count;
        var list = new List<int>(count);
        for(var i = 0; i < count; i++) {
            list.Add(json[i].Int);
        }
        return list;
    }

    public static List<string> ToListString(this JsonObject json) {
        var count = json.Count;
        var list = new List<string>(count);
        for(var i = 0; i < count; i++) {
            list.Add(json[i].String);
        }
        return list;
    }

    public static Dictionary<T, int> ToEnumIntDict<T>(this JsonObject json) {
        var dict = new Dictionary<T, int>(json.Count);
        // Each key's text is parsed into the enum T and each value is read as Int; the capacity
        // comes from json.Count.
        foreach(var key in json.Object.Keys) {
            dict.Add(key.ParseEnum<T>(), json[key].Int);
        }
        return dict;
    }

    public static Dictionary<T, U> ToEnumEnumDict<T, U>(this JsonObject json) {
        var dict = new Dictionary<T, U>(json.Count);
        foreach (var key in json.Object.Keys) {
            // Values are read as strings and parsed into U, the reverse of the generic ToJson that
            // writes values with ToString.
            dict.Add(key.ParseEnum<T>(), json[key].String.ParseEnum<U>());
        }
        return dict;
    }

    public static Dictionary<string, int> ToStringIntDict(this JsonObject json) {
        var dict = new Dictionary<string, int>(json.Count);
        foreach (var key in json.Object.Keys) {
            dict.Add(key, json[key].Int);
        }
        return dict;
    }

    public static Dictionary<string, bool> ToStringBoolDict(this JsonObject json) {
        var dict = new Dictionary<string, bool>(json.Count);
        foreach (var key in json.Object.Keys) {
            dict.Add(key, json[key].Boolean);
        }
        return dict;
    }

    public static DateTime ParseDateTime(this JsonObject json) {
        // DateTime.Parse uses the current culture and throws FormatException on text it cannot
        // read.
        return DateTime.Parse(json.String);
    }

    #endregion
}
