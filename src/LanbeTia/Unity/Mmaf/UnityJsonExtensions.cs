using System;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Wrapper Extension methods to be able to use the P31 APIs with Unity JSON objects
	/// </summary>
	public static class UnityJsonExtensions
	{ 
		/// <summary>
		/// Creates a JSON Object from a string.
		/// </summary>
		public static JsonObject ParseJson(this string text)
		{
			return JsonDecoder.Decode(text);
		}
		
		/// <summary>
		/// Creates a JSON Object from a dictionary.
		/// </summary>
		public static JsonObject ToJson(this Dictionary<string, JsonObject> value)
		{
			return new JsonObject(value);
		}
		
		/// <summary>
		/// Creates a JSON Object from a list.
		/// </summary>
		public static JsonObject ToJson(this List<JsonObject> value)
		{
			return new JsonObject(value);
		}
		
		/// <summary>
		/// Creates a JSON Object from a DateTime.
		/// </summary>
		public static JsonObject ToJson(this DateTime value)
		{
			// Written with the current culture's default DateTime format, so ParseDateTime and
			// ToDateTime must read it back under the same culture settings.
			return new JsonObject(value.ToString());
		}
		
		/// <summary>
		/// Creates a JSON Object from a string.
		/// </summary>
		public static JsonObject ToJson(this string value)
		{
			return new JsonObject(value);
		}
		
		/// <summary>
		/// Creates a JSON Object from a double.
		/// </summary>
		public static JsonObject ToJson(this double value)
		{
			return new JsonObject(value);
		}

		/// <summary>
		/// Creates a JSON Object from a float.
		/// </summary>
		public static JsonObject ToJson(this float value)
		{
			return new JsonObject(value);
		}
		
		/// <summary>
		/// Creates a JSON Object from a bool.
		/// </summary>
		public static JsonObject ToJson(this bool value)
		{
			return new JsonObject(value);
		}
		
		/// <summary>
		/// Creates a JSON Object from a long.
		/// </summary>
		public static JsonObject ToJson(this long value)
		{
			return new JsonObject(value);
		}
		
		/// <summary>
		/// Creates a JSON Object from a int.
		/// </summary>
		public static JsonObject ToJson(this int value)
		{
			return new JsonObject(value);
		}
		
		/// <summary>
		/// Generates a JSON representation of your object.
		/// </summary>
		public static JsonObject ToJson<T>(this T obj) where T : ISerialisable
		{
			return obj.Serialise();
		}
		
		/// <summary>
		/// Generates a JSON representation for a List of ISerialisable objects.
		/// </summary>
		public static JsonObject ToJson<T>(this List<T> list) where T : ISerialisable
		{
			var jsonList = new List<JsonObject>();
			for (int i = 0; i < list.Count; i++)
			{
				// Each element is serialised through its own Serialise, so the list holds one JSON
				// object per item, in list order.
				jsonList.Add(list[i].ToJson());
			}
			
			return jsonList.ToJson();
		}

		/// <summary>
		/// Generates a JSON representation for a List of strings.
		/// </summary>
		public static JsonObject ToJson(this List<string> list)
		{
			var jsonList = new List<JsonObject>();
			for (int i = 0; i < list.Count; i++)
			{
				jsonList.Add(list[i].ToJson());
			}
			
			return jsonList.ToJson();
		}

		/// <summary>
		/// Generates a JSON representation for a List of bools.
		/// </summary>
		public static JsonObject ToJson(this List<bool> list)
		{
			var jsonList = new List<JsonObject>();
			for (int i = 0; i < list.Count; i++)
			{
				jsonList.Add(list[i].ToJson());
			}
			
			return jsonList.ToJson();
		}

		/// <summary>
		/// Generates a JSON representation for a List of ints.
		/// </summary>
		public static JsonObject ToJson(this List<int> list)
		{
			var jsonList = new List<JsonObject>();
			for (int i = 0; i < list.Count; i++)
			{
				jsonList.Add(list[i].ToJson());
			}
			
			return jsonList.ToJson();
		}
		
		/// <summary>
		/// Generates a JSON representation of a Dictionary with enum keys and int values.
		/// </summary>
		public static JsonObject ToJson<T>(this Dictionary<T, int> dict)
		{
			var ret = new Dictionary<string, JsonObject>();			
			foreach(T key in dict.Keys)
			{
				ret.Add(key.ToString(), dict[key].ToJson());
			}
			
			return ret.ToJson();
		}
		
		/// <summary>
		/// Generates a JSON representation of a Dictionary with enum keys containing JSON objects.
		/// </summary>
		public static JsonObject ToJson<T>(this Dictionary<T, JsonObject> dict)
		{
			var ret = new Dictionary<string, JsonObject>();			
			foreach(T key in dict.Keys)
			{
				ret.Add(key.ToString(), dict[key]);
			}
			
			return ret.ToJson();
		}
		
		/// <summary>
		/// Generates a JSON representation of a Dictionary with key and values of enum type.
		/// </summary>
		public static JsonObject ToJson<T, U>(this Dictionary<T, U> dict)
		{
			var ret = new Dictionary<string, JsonObject>();			
			foreach(T key in dict.Keys)
			{
				ret.Add(key.ToString(), dict[key].ToString().ToJson());
			}
			
			return ret.ToJson();
		}
		
		/// <summary>
		/// Generates a JSON representation of a Dictionary with string keys and ints values
		/// </summary>
		public static JsonObject ToJson(this Dictionary<string, int> dict)
		{
			var ret = new Dictionary<string, JsonObject>();			
			foreach(string key in dict.Keys)
			{
				ret.Add(key, dict[key].ToJson());
			}
			
			return ret.ToJson();
		}

		/// <summary>
		/// Tries to retrieve a JSON field from an object, allowing you to override a key
		/// as long as you keep the same value/object.
		/// </summary>
		/// <param name="json">The object to extract the sub-object from.</param>
		/// <param name="key">The current key you want to extract the sub-object from.</param>
		/// <param name="onFound">The callback to be called when the sub-object's found.</param>
		/// <param name="oldKeys">The keys will be tried starting from <paramref name="key"/> then each of these.</param>
		public static void Try(this JsonObject json, string key, Action<JsonObject> onFound, params string[] oldKeys)
		{
			if(json != null 
			   && !TryKey(json, key, onFound))
			{
				for(int i = 0; i < oldKeys.Length; i ++)
				{	
					if(TryKey(json, oldKeys[i], onFound))
					{
						break;
					}
				}
			}
		}
		
		static bool TryKey(JsonObject json, string key, Action<JsonObject> onFound)
		{
			if(json.Contains(key))
			{
				onFound(json[key]);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Converts the object to an enum value.
		/// </summary>
		public static T ToEnum<T>(this JsonObject json)
		{
			// Enums are stored as strings when uploaded to BI.
			// However, to support legacy, we allow this to be an int as well.
			
			if(!string.IsNullOrEmpty(json.String))
			{
				return json.String.ParseEnum<T>();
			}
			else
			{
				return json.Int.ToEnum<T>();
			}
		}
		
		/// <summary>
		/// Converts this JSON object into type T.
		/// </summary>
		public static T To<T>(this JsonObject json) where T : IDeserialisable, new()
		{
			var obj = new T();
			obj.Deserialise(json);
			
			return obj;
		}
		
		/// <summary>
		/// Converts this JSON object into a List of type T.
		/// </summary>
		public static List<T> ToList<T>(this JsonObject json, Func<JsonObject, T> deserialiser)
		{
			// Elements are read by index from 0 to Count-1, so this expects a JSON array.
			int count = json.Count;
			var list = new List<T>(count);
			for(int i = 0; i < count; i ++)
			{
				list.Add(deserialiser(json[i]));
			}
			
			return list;
		}
		
		/// <summary>
		/// Helper method to convert this JSON object into a Dictionary.
		/// </summary>
		static Dictionary<TKey, TValue> ToDict<TKey, TValue>(this JsonObject json, Func<string, TKey> deserialiseKey, Func<JsonObject, TValue> deserialiseValue)
		{
			var dict = new Dictionary<TKey, TValue>(json.Count);
			foreach(var key in json.Object.Keys)
			{
				var convertedKey = deserialiseKey(key);
				var convertedValue = deserialiseValue(json[key]);
				
				dict.Add(convertedKey, convertedValue);
			}
			
			return dict;
		}
		
		/// <summary>
		/// Converts this JSON object into a List of ISerialisable objects.
		/// </summary>
		public static List<T> ToList<T>(this JsonObject json) where T : IDeserialisable, new()
		{
			return json.ToList(obj => obj.To<T>());
		}

		/// <summary>
		/// Converts this JSON object into a List of strings.
		/// </summary>
		public static List<string> ToListString(this JsonObject json)
		{
			return json.ToList(obj => obj.String);
		}
		
		/// <summary>
		/// Converts this JSON object into a List of ints.
		/// </summary>
		public static List<int> ToListInt(this JsonObject json)
		{
			return json.ToList(obj => obj.Int);
		}
		
		/// <summary>
		/// Converts this JSON object into a List of enums by converting each element directly.
		/// </summary>
		public static List<T> ToListEnum<T>(this JsonObject json)
		{
			// Unlike ToEnum this only reads numbers, so enums stored by name are not read back
			// here.
			return json.ToList(obj => obj.Int.ToEnum<T>());
		}

		/// <summary>
		/// Converts this JSON object into a Dictionary object with Enum keys and int values.
		/// </summary>
		public static Dictionary<T, int> ToEnumIntDict<T>(this JsonObject json)
		{
			return json.ToDict(
				k => k.ParseEnum<T>(), // deserialise key
				v => v.Int // deserialise value
				);
		}
		
		/// <summary>
		/// Converts this JSON object into a Dictionary object with Enum keys and values.
		/// </summary>
		public static Dictionary<T, U> ToEnumEnumDict<T, U>(this JsonObject json)
		{
			// Values must be enum names, as ToJson on an enum-valued dictionary writes them.
			return json.ToDict<T, U>(
				k => k.ParseEnum<T>(), // deserialise key
				v => v.String.ParseEnum<U>() // deserialise value
				);
		}

		/// <summary>
		/// Converts this JSON object into a Dictionary object with string keys and int values.
		/// </summary>
		public static Dictionary<string, int> ToStringIntDict(this JsonObject json)
		{
			return json.ToDict(
				k => k, // deserialise key
				v => v.Int // deserialise value
				);
		}
		
		/// <summary>
		/// Attempts to parse this JSON object as an int. Returns default if fails.
		/// </summary>
		public static int ParseInt(this JsonObject json, int defaultValue = 0)
		{
			int val = defaultValue;
			if(!string.IsNullOrEmpty(json.String))
			{
				// TryParse sets val to 0 on failure, so val is restored to defaultValue afterwards.
				if(int.TryParse(json.String, out val))
				{
					return val;
				}
				val = defaultValue;
			}
			else if(json.Kind == JObjectKind.Number)
			{
				return json.Int;
			}
			
			return val;
		}
		
		/// <summary>
		/// Same rules as ParseInt: numeric strings or numbers are read, other input falls to the
		/// default.
		/// </summary>
		public static float ParseFloat(this JsonObject json, float defaultValue)
		{
			float val = defaultValue;
			if(!string.IsNullOrEmpty(json.String))
			{
				// As in ParseInt, a failed parse sets val to 0, so val is restored to defaultValue.
				if(float.TryParse(json.String, out val))
				{
					return val;
				}
				val = defaultValue;
			}
			else if(json.Kind == JObjectKind.Number)
			{
				return json.Float;
			}
			
			return val;
		}
		
		/// <summary>
		/// Parses this JSON object's string as a DateTime.
		/// </summary>
		public static DateTime ParseDateTime(this JsonObject json)
		{
			// Throws when the string is null or not a date; ToDateTime is the tolerant
			// alternative.
			return DateTime.Parse(json.String);
		}
		
		/// <summary>
		/// Converts a JSON object into a DateTime.
		/// 
		/// It first attempts from a string, then a long.
		/// </summary>
		public static DateTime ToDateTime(this JsonObject json)
		{
			// The initial value is overwritten by TryParse whether it succeeds or fails.
			var dateTime = Game.Time;
			if(DateTime.TryParse(json.String, out dateTime))
			{
				return dateTime;
			}
			else
			{
				// Non-date text is read as a tick count, so 0 gives DateTime.MinValue.
				return new DateTime(json.Long);
			}
		}
	}
}
