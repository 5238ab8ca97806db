using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Extensions for all the things.
/// </summary>
public static class Extensions {
    /// <summary>
    /// Parse an integer into an enum type.
    /// </summary>
    /// <returns>The enum.</returns>
    /// <param name="i">The index.</param>
    /// <typeparam name="T">The enum type.</typeparam>
    public static T ToEnum<T> (this int i) {
        // Unboxing only succeeds when T's underlying type is int; otherwise it throws
        // InvalidCastException. Values outside the defined members are accepted as they are.
        return (T)(object)(i);
    }

    /// <summary>
    /// Parse a string into an enum.
    /// </summary>
    /// <returns>The enum.</returns>
    /// <param name="str">The string.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T ToEnum<T> (this string str) {
        // Accepts only numeric text. A member name makes int.Parse throw FormatException.
        return (T)(object)(int.Parse(str));
    }

    /// <summary>
    /// Parse a string into a C# enum.
    /// </summary>
    /// <returns>The enum.</returns>
    /// <param name="str">The string.</param>
    /// <param name="ignoreCase">If set to <c>true</c> ignore case.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T ParseEnum<T> (this string str, bool ignoreCase = false) {
        // Throws ArgumentException on an unknown name. Numeric strings are also accepted.
        return (T)Enum.Parse(typeof(T), str, ignoreCase);
    }

    /// <summary>
    /// Return the opposite category.
    /// </summary>
    public static Category Opposite(this Category category) {
        // Every category other than Offence maps to Offence.
        return category == Category.Offence ? Category.Defence : Category.Offence; 
    }

    /// <summary>
    /// Return the opposite enum list.
    /// </summary>
    /// <returns>The opposite of passed in list.</returns>
    /// <param name="current">The current list of values.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static List<T> OppositeEnum <T> (this List<T> current) 
    {
        // Result is the complement of current, in the order GetValues returns. Duplicates in
        // current make no difference.
        var all = Utilities.GetValues<T>();
        var opposites = new List<T>();

        for(var i = 0; i < all.Count; i++) {
            if(!current.Contains(all[i])) {
                opposites.Add(all[i]);
            }
        }
        return opposites;
    }
    /// <summary>
    /// Clone the specified list.
    /// </summary>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static List<T> Clone <T> (this List<T> list) {
        return new List<T> (list);
    }

    /// <summary>
    /// Clone the specified dict.
    /// </summary>
    /// <typeparam name="TKey">The 1st type parameter.</typeparam>
    /// <typeparam name="TValue">The 2nd type parameter.</typeparam>
    public static Dictionary<TKey,TValue> Clone<TKey,TValue>(this Dictionary<TKey,TValue> dict) {
        return new Dictionary<TKey,TValue>(dict);
    }

    /// <summary>
    /// Invoke the specified action if it is not null.
    /// </summary>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static void AttemptInvoke <T> (this Action<T> action, T arg) {
        if(action != null) action.Invoke(arg);
    }

    /// <summary>
    /// Invoke the specified action if it is not null.
    /// </summary>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static void AttemptInvoke (this Action action) {
        if(action != null) action.Invoke();
    }

    /// <summary>
    /// Invoke the specified action if it is not null.
    /// </summary>
    public static void AttemptInvoke <T1, T2> (this Action<T1, T2> action, T1 arg1, T2 arg2) {
        if(action != null) action.Invoke(arg1, arg2);
    }

    /// <summary>
    /// Gets the skill identifier.
    /// </summary>
    /// <returns>The skill identifier.</returns>
    /// <param name="id">Identifier.</param>
    public static string GetSkillId(this string id) {
        // Text before the first '-', or the whole string when there is none.
        return id.Split(new char[] { '-' })[0];
    }

    /// <summary>
    /// Gets the skill index.
    /// </summary>
    /// <returns>The skill index.</returns>
    /// <param name="id">Identifier.</param>
    public static int GetSkillIndex(this string id) {
        // Drops the first character, then parses up to the first '-'. For example "s3-2" becomes
        // "3-2", then "3", then 3.
        var endString = id.Substring(1);
        var endStringId = endString.GetSkillId();
        return int.Parse(endStringId);
    }

    /// <summary>
    /// Converts the whole thing to a list.
    /// </summary>
    /// <returns>The list.</returns>
    /// <param name="array">Array.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static List<T> ToList<T>(this T[] array) {
        return new List<T>(array);
    }

    public static T FindById<T>(this List<T> list, string id) where T : IGameData {
        // Returns default(T) when no element matches.
        return list.Find(o => o.Id == id);
    }


    /// <summary>
    /// Converts the whole list to the output type.
    /// </summary>
    /// <returns>The list.</returns>
    /// <param name="list">list.</param>
    /// <typeparam name="TOutput">The 1st type parameter.</typeparam>
    public static List<TOutput> To <TOutput> (this IList list) where TOutput : class {
        var newList = new List<TOutput>();
        for (int i = 0; i < list.Count; i++) {
            // `as` yields null for items that are not TOutput, so the count and positions always
            // match the input.
            newList.Add(list[i] as TOutput);
        }
        return newList;
    }
    /// <summary>
    /// Grabs all mutations of the given list, i.e. a power set.
    /// </summary>
    /// <returns>The permutations.</returns>
    /// <param name="allValues">All values.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static List<List<T>> GetPermutations <T> (this List<T> allValues) {
        var permutations = new List<List<T>>();

        // Each i from 0 to 2^n - 1 is one subset, so n items give 2^n lists. n must stay below 31
        // or the shift overflows.
        for (int i = 0; i < (1 << allValues.Count); i++) {
            var variation = new List <T>();
            for (int j = 0; j < allValues.Count; j++) {
                // Are we adding this element?
                if ((i & (1 << j)) == 0) {
                    variation.Add(allValues[j]);
                }
            }
            permutations.Add(variation);
        }

        return permutations;
    }

    /// <summary>
    /// Extracts a whole list of whatever by a selector
    /// </summary>
    /// <returns>The keys.</returns>
    /// <param name="list">List.</param>
    /// <param name="selector">Selector.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    /// <typeparam name="TKey">The 2nd type parameter.</typeparam>
    public static List<TKey> Extract <T, TKey> (this List<T> list, Func<T, TKey> selector) {
        var keys = new List<TKey>();
        list.ForEach(obj => keys.Add(selector.Invoke(obj)));
        return keys;
    }
    /// <summary>
    /// Flattens a list of lists into just a singular long list
    /// </summary>
    /// <returns>The flatten.</returns>
    /// <param name="listOfLists">List of lists.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static List<T> Flatten <T> (this List<List<T>> listOfLists) {
        var all = new List<T>();
        listOfLists.ForEach(list => 
            list.ForEach(obj => all.Add(obj))
        );
        return all;
    }
    /// <summary>
    /// Get the next item in the list, if the end of the list is reached it will be from the beginning.
    /// </summary>
    /// <returns>The next.</returns>
    /// <param name="list">List.</param>
    /// <param name="current">Object that is the entity in the list right now.</param>
    /// <param name="indexDelta">Index delta.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T GetNext <T> (this List<T> list, T current, int indexDelta) {
        // If current is not in the list, IndexOf gives -1, so a delta of 1 returns the first item.
        return list.GetNext(list.IndexOf(current), indexDelta);
    }
    /// <summary>
    /// Get the next item in the list, if the end of the list is reached it will be from the beginning.
    /// </summary>
    /// <returns>The next.</returns>
    /// <param name="list">List.</param>
    /// <param name="current">The current index.</param>
    /// <param name="indexDelta">Index delta.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T GetNext <T> (this List<T> list, int current, int indexDelta) {
        return list[list.GetNextIndex(current, indexDelta)];
    }

    /// <summary>
    /// Get the next index in the list, if the end of the list is reached it will be from the beginning.
    /// </summary>
    /// <returns>The next index.</returns>
    /// <param name="list">List.</param>
    /// <param name="current">Current index (not the object).</param>
    /// <param name="indexDelta">Index delta.</param>
    public static int GetNextIndex (this IList list, int current, int indexDelta) {
        // Adding Count once wraps negative steps down to -Count. For example, with Count 5,
        // current 0 and delta -1: (-1 + 5) % 5 = 4.
        var index = (current + indexDelta);
        // An empty list divides by zero and throws.
        return (index + list.Count) % list.Count;
    }
    /// <summary>
    /// Adds the object if it is not null.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="obj">Object.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static void AddIfNotNull <T> (this List<T> list, T obj) {
        if(obj != null) list.Add(obj);
    }

    public static T GetRandom<T>(this List<T> list) {
        if(list.Count > 0) {
            return list[Utilities.GetRandom(0, list.Count)];
        } else {
            // An empty list gives default(T) instead of throwing.
            return default(T);
        }
    }

    /// <summary>
    /// Generic Fisher-Yates shuffle algorithm.
    /// </summary>
    public static List<T> Shuffle<T>(this List<T> originalList) {
        // Shuffles a copy; the caller's list is left in its order.
        var list = originalList.Clone();

        int n = list.Count;
        while(n > 1) {
            n--;
            // The int overload excludes the maximum, so k runs from 0 to n and an element may stay
            // in place.
            int k = UnityEngine.Random.Range(0,n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }

        return list;
    }

    /// <summary>
    /// Merge the dicts, adding the values of common keys.
    /// </summary>
    /// <returns>The merge.</returns>
    /// <param name="dict">Dict.</param>
    /// <param name="other">Other.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static Dictionary<T, int> Merge<T>(this Dictionary<T, int> dict, Dictionary<T, int> other) {
        // Builds a new dictionary, so neither input is changed. Shared keys are summed: {a:1} and
        // {a:2, b:3} give {a:3, b:3}.
        var result = new Dictionary<T, int>();
        foreach(var key in dict.Keys) {
            if(!result.ContainsKey(key)) result.Add(key, 0);
            result[key] += dict[key];
        }

        foreach(var key in other.Keys) {
            if(!result.ContainsKey(key)) result.Add(key, 0);
            result[key] += other[key];
        }
        return result;
    }

    /// <summary>
    /// Simple method to retrieve a item from the instance and set it to the correct type for you.
    /// </summary>
    /// <returns>The item.</returns>
    /// <param name="instance">Instance.</param>
    /// <param name="name">Name.</param>
    /// <typeparam name="T">The type you want to retrieve.</typeparam>
    public static T Get<T>(this Dictionary<string, object> instance, string name) {
        // A missing name throws KeyNotFoundException. A boxed value must be exactly T, or the cast
        // throws.
        return (T)instance[name];
    }

    /// <summary>
    /// True when type is, or derives at any depth from, a closed form of the open generic type
    /// given: both TilePanel&lt;SkillTile&gt; and CurrencyTilePanel match TilePanel&lt;&gt;.
    /// </summary>
    public static bool IsSubclassOfRawGeneric(this Type type, Type generic) {
        for(var current = type; current != null; current = current.BaseType) {
            if(current.IsGenericType && current.GetGenericTypeDefinition() == generic) return true;
        }
        return false;
    }

    public static string EnumToLower<T>(this T obj) {
        return obj.ToString().ToLower();
    }

    /// <summary>
    /// Retruns a time span from the enddatewith the current date
    /// </summary>
    /// <returns>The remaining.</returns>
    /// <param name="endTime">End time.</param>
    public static TimeSpan TimeRemaining(this DateTime endTime) {
        var now = DateTime.Now;
        // Negative once endTime has passed. Compared against local time.
        var timeUntil = endTime - now;
        return timeUntil;
    }

    /// <summary>
    /// The time left until endTime as its two largest units, such as "2D 5H" (the "high" format
    /// of StringExtensions).
    /// </summary>
    public static string GetHighestValue(this DateTime endTime) {
        return StringExtensions.ToString(endTime.TimeRemaining(), "high");
    }

    public static string GetIdOrDefault(this IGameData data)
    {
        return data != null ? data.Id : null;
    }

    public static string HandleResponse(this ServerResponse response, Action success, Action other, Action fail)
    {
        var error = string.Empty;
        // SoftError false is treated as the server being unreachable. True means a status came
        // back and is routed by code.
        if (response.SoftError)
        {
            // The status name is returned even when the status is Ok.
            error = response.Status.ToString();
            if (response.Status == StatusCode.Ok || response.Status == StatusCode.Created)
            {
                success();
            }
            else if (response.Status == StatusCode.Unauthorised)
            {
                UnityEngine.Debug.LogWarning("Unauthorised");

                other();
            }
            else if (response.Status == StatusCode.Conflict)
            {
                UnityEngine.Debug.LogWarning("Conflict");

                other();
            }
            else
            {
                UnityEngine.Debug.Log(response.Status);

                other();
            }
        }
        else
        {
            UnityEngine.Debug.LogError("ERROR: " + response.Status + response.Message);

            // Only this path returns user-facing text; the others return the status name.
            error = "Unable to contact server. Please check your WiFi connection.";

            fail();
        }

        return error;
    }

    public static BodyPart GetBodyPart(this EquipmentLayer layer) {
        switch(layer) {

            case EquipmentLayer.LegInner:
            case EquipmentLayer.LegOuter:
            case EquipmentLayer.KneeSupports:
            case EquipmentLayer.KneeArmour:
            case EquipmentLayer.AnkleSupports:
            case EquipmentLayer.AnkleArmour:
                return BodyPart.Leg;

            case EquipmentLayer.TorsoInner:
            case EquipmentLayer.TorsoMedium:
            case EquipmentLayer.TorsoOuter:
            case EquipmentLayer.Hands:
            case EquipmentLayer.ArmAccessory:
                return BodyPart.Torso;

            case EquipmentLayer.Hat:
            case EquipmentLayer.Hair:
            case EquipmentLayer.Face:
            case EquipmentLayer.Eyes:
            case EquipmentLayer.Beard:
            case EquipmentLayer.FaceAccessory:
            case EquipmentLayer.Glasses:
                return BodyPart.Head;

            // Layers not listed here have no body part.
            default:
                return BodyPart.None;
        }
    }

    /// <summary>
    /// Changes the passed list in place and returns that same list.
    /// </summary>
    public static List<EquippableVariant> FilterOutBundles(this List<EquippableVariant> variants)
    {
        var bundles = new List<EquippableVariant>();

        // Filter out all the variants that are in a bundle, adding them to the bundles list
        for (int i = 0; i < variants.Count; i++)
        {
            var variation = variants[i].Variation;

            if (variation.IsInBundle)
            {
                // Grab the variant within the bundle and add it to the bundle list, and remove the normal variant
                bundles.Add(variation.Bundle.GetVariant(variation.Id));
                // Stepping i back keeps the element shifted into this slot from being skipped.
                variants.RemoveAt(i);
                i--;
            }
        }

        // For each bundle, determine if it is alread in the variant list, which means the bundle 'component' has already been added
        // if so all good, otherwise add the bundle itself so the player can see it
        foreach (var bundle in bundles)
        {
            // Each bundle variant is added only while no remaining variant shares its product id.
            // This also stops the same bundle from being added twice.
            if (!variants.Exists(v => v.Product.Id == bundle.Product.Id))
            {
                variants.Add(bundle);
            }
        }

        return variants;
    }

    public static T Last<T>(this List<T> list)
    {
        if (list.Count == 0)
        {
            // An empty list throws instead of returning a default.
            throw new ArgumentOutOfRangeException("List has a count of 0. No last element.");
        }
        else
        {
            return list[list.Count - 1];
        }
    }
}
