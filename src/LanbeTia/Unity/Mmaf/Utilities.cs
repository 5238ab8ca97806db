/*
 * Static helpers for a Unity project. They audit UI Text components against a table of allowed
 * fonts and sizes, instantiate prefabs while keeping their names and optionally re-parenting them
 * under a RectTransform, and wrap enum reflection, random values, layer masks and debug lines. An
 * IMGUI text area splits long text at newlines into chunks under about 16300 characters, draws
 * each chunk through a caller-supplied callback, and joins the edited chunks back into one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace LanbeTia.Unity.Mmaf {
	public static class Utilities {
		public static bool PrintLog = false;

		public static void FindNaughtyText() {
			CheckNaughtyText(Object.FindObjectsOfType<Text>().ToList());
		}

		public static void FindNaughtyText(GameObject go) {
			CheckNaughtyText(go.GetComponentsInChildren<Text>().ToList());
		}

		/// <summary>
		/// Each Text is reported at most once, checked in order: missing font, then font name not
		/// in the table, then size not in that font's list. Passing txt as context lets the console
		/// entry select it.
		/// </summary>
		private static void CheckNaughtyText(List<Text> texts) {
			Dictionary<string, List<int>> valids = new Dictionary<string, List<int>> {
				{"ExoBold", new List<int> {14, 18, 20, 25, 30}},
				{"ExoExtra", new List<int> {40, 50, 100}}
			};
			texts.ForEach(txt => {
				if (txt.font == null) {
					Debug.LogErrorFormat(txt, "{0} is missing a font\n", txt.name);
				} else if (!valids.ContainsKey(txt.font.name)) {
					Debug.LogErrorFormat(txt, "{0} uses an unknown font: {1}\n", txt.name, txt.font.name);
				} else if (!valids[txt.font.name].Contains(txt.fontSize)) {
					Debug.LogErrorFormat(txt, "{0} uses a naughty font size: {1}\n", txt.name, txt.fontSize);
				}
			});
		}

		public static GameObject Clone(string filePath) {
			return Clone(Resources.Load<GameObject>(filePath));
		}

		public static T Clone<T>(string filePath) where T : Component {
			return Clone<T>(Resources.Load<GameObject>(filePath));
		}

		/// <summary>
		/// Instantiate gives the copy a changed name, so the original's name is restored.
		/// </summary>
		public static GameObject Clone(this GameObject original) {
			GameObject clone = Object.Instantiate(original);
			clone.name = original.name;
			return clone;
		}

		public static T Clone<T>(this GameObject original) where T : Component {
			return Clone(original).GetSafeComponent<T>();
		}

		/// <summary>
		/// SetParent with worldPositionStays false. It then copies anchored position, rotation,
		/// scale and size, so the clone keeps the original's local layout under the new parent.
		/// </summary>
		public static GameObject Clone(this GameObject original, RectTransform parent) {
			GameObject clone = Clone(original);
			RectTransform originalRect = original.GetRect();
			RectTransform cloneRect = clone.GetRect();

			cloneRect.SetParent(parent, false);
			cloneRect.anchoredPosition3D = originalRect.anchoredPosition3D;
			cloneRect.localRotation = originalRect.localRotation;
			cloneRect.localScale = originalRect.localScale;
			cloneRect.sizeDelta = originalRect.sizeDelta;

			return clone;
		}

		public static T Clone<T>(this GameObject original, RectTransform parent) where T : Component {
			return Clone(original, parent).GetSafeComponent<T>();
		}

		public static void CreateFolder(string path) {
			// Only the directory part is created, so a full file path can be passed in.
			path = Path.GetDirectoryName(path);
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
		}

		public static JsonObject LoadJson(string filepath) {
			return Resources.Load<TextAsset>(filepath).text.ParseJson();
		}

		public static bool IsEnum<T>(string value) {

			return Enum.IsDefined(typeof(T), value);
		}

		//Excludes the specified elements
		public static T GetRandom<T>(params T[] excluding) {
			List<T> values = GetValues<T>();
			// Remove drops only the first match, and excluded values not in the list are ignored.
			foreach (T element in excluding) values.Remove(element);
			return values.GetRandom();
		}

		public static List<T> GetValues<T>() {
			return new List<T>((T[])Enum.GetValues(typeof(T)));
		}

		public static List<string> GetNames<T>() {
			return new List<string>(Enum.GetNames(typeof(T)));
		}

		public static int GetCount<T>() {
			return GetValues<T>().Count;
		}

		public static List<Type> GetBaseTypes(Type type, bool andSelf) {
			List<Type> baseTypes = new List<Type>();
			if (andSelf) baseTypes.Add(type);
			while (type.BaseType != null) {
				baseTypes.Add(type.BaseType);
				type = type.BaseType;
			}
			return baseTypes;
		}

		public static void Swap<T>(ref T val1, ref T val2) {
			T o = val1;
			val1 = val2;
			val2 = o;
		}

		/// <summary>
		/// Unity's integer Range excludes max, so GetRandom(0,100) yields 0..99. GetRandomBool(30)
		/// is therefore true for 0..29, a 30% chance.
		/// </summary>
		public static int GetRandom(int min, int max) {
			return Random.Range(min, max);
		}

		public static float GetRandom(float min, float max) {
			return Random.Range(min, max);
		}

		public static double GetRandom(double min, double max) {
			// Both bounds and the result pass through float, so double precision is lost.
			return Random.Range((float) min, (float) max);
		}

		public static bool GetRandomBool() {
			return GetRandomBool(50);
		}

		public static bool GetRandomBool(int chanceForTrue) {
			return GetRandom(0, 100) < chanceForTrue;
		}

		public static T GetRandomElement<T>(params T[] list) {
			// Since max is exclusive, the index stays below Length.
			return list[GetRandom(0, list.Length)];
		}

		public static T GetRandomElement<T>(List<T> list) {
			return list[GetRandom(0, list.Count)];
		}

		public static Vector2 RandomOnUnitCircle() {
			float angle = GetRandom(0f, 2 * Mathf.PI);

			float x = Mathf.Cos(angle);
			float y = Mathf.Sin(angle);

			return new Vector2(x, y);
		}

		public static Vector2 UnitOnEqualSpacedCircle(int numberOfObjects, int objectNumber) {
			// The angle is 2π·objectNumber/numberOfObjects. For example, 4 objects and object 1
			// gives π/2, which is (0,1).
			float angle = 2 * Mathf.PI / numberOfObjects * objectNumber;

			float x = Mathf.Cos(angle);
			float y = Mathf.Sin(angle);

			return new Vector2(x, y);
		}

		public static int CreateLayerMask(params int[] layers) {
			int layerMask = 0;
			for (int i = 0; i < layers.Length; i++) {
				// The &31 keeps the shift within an int's 32 bits. Layers 0 and 8 give 1|256 =
				// 257.
				layerMask |= 1 << (layers[i] & 31);
			}
			return layerMask;
		}

		public static Dictionary<K, V> FillWithEnum<K, V>() {
			return FillWithEnum<K, V>(default(V));
		}

		public static Dictionary<K, V> FillWithEnum<K, V>(V defaultValue) {
			List<K> values = GetValues<K>();
			Dictionary<K, V> result = new Dictionary<K, V>(values.Count);

			for (int i = 0; i < values.Count; i++) {
				// Members whose name is exactly "None" are skipped, and every other value maps to
				// defaultValue.
				if (values[i].ToString() != "None") result.Add(values[i], defaultValue);
			}
			return result;
		}

		public static Dictionary<K, V> FillWithAllEnum<K, V>() {
			List<K> values = GetValues<K>();
			Dictionary<K, V> result = new Dictionary<K, V>(values.Count);

			for (int i = 0; i < values.Count; i++) {
				result.Add(values[i], default(V));
			}
			return result;
		}

		public static void DrawArrow(Vector3 start, Vector3 end, float duration) {
			DrawArrow(start, end, duration, Color.cyan);
		}

		public static void DrawArrow(Vector3 start, Vector3 end, float duration, Color colour) {
			// The cross product is perpendicular to both points, giving a tick of length 0.5
			// centred on end. If start and end are parallel or zero, the tick collapses to a
			// point.
			var change = Vector3.Cross(start, end).normalized*0.25f;

			Debug.DrawLine(start, end, colour, duration);
			Debug.DrawLine(end - change, end + change, colour, duration);
		}

		// Fixes Unity’s text area limit. (Needed for long JSON)

		// Text area renders the whole string, regardless of size, so Large Text = Horrible Performance.
		// The long format of the JSON messages we receive aggravates this further.
		// A 16Kb JSON string would need to be completely replaced every (Key)Stroke.
		// Even when inactive.
		//
		// The trick is to break up long pieces of text into, at max, 2^14 char grounps.
		// Then entire string is then recombinded before returning.

		public static string InfiniteTextArea(string text) {
			return InfiniteTextArea(text, t => GUILayout.TextArea(t));
		}

		public static string InfiniteTextArea(string text, Rect viewArea) {
			float y = 0;
			var style = GUI.skin.textArea;
			var lineHeight = style.lineHeight;

			// y is captured and accumulates across chunks, stacking each area below the previous
			// one. Three lines with lineHeight 15 and a vertical border of 4 give a height of 49.
			return InfiniteTextArea(text, t => {
				// Width is required to make text area render properly.
				int lines = t.CountOccurences("\n") + 1;
				Rect dest = new Rect(viewArea);
				dest.height = (lines*lineHeight) + style.border.vertical;
				dest.y = y;
				y += dest.height;
				return GUI.TextArea(dest, t);
			});
		}

		public static string InfiniteTextArea(string text, Func<string, string> onGui) {
			return InfiniteTextArea(text,
				() => GUILayout.BeginVertical(),
				onGui,
				() => GUILayout.EndVertical());
		}

		public static string InfiniteTextArea(string text, Action preGui, Func<string, string> onGui, Action postGui) {
			List<string> textChunks = new List<string>();

			// Cuts at the last '\n' at or before index 16300 and drops that newline, which the
			// rejoin loop puts back. If no newline exists in that range, the loop stops and the
			// rest stays one oversized chunk.
			while (text.Length >= 16300) {
				int chunkLength = MathsExtensions.Min(16300, text.Length);
				int newLineChar = text.LastIndexOf('\n', chunkLength);
				if (newLineChar < 0) break;
				textChunks.Add(text.Substring(0, newLineChar));
				text = text.Remove(0, newLineChar + 1);
			}
			textChunks.Add(text);

			// preGui runs once before all chunks and postGui once after, so the default overload
			// puts every chunk in one vertical group.
			preGui.AttemptInvoke();
			for (int i = 0; i < textChunks.Count; i++) {
				// Each chunk is replaced by onGui's return, so edits made in the UI flow into the
				// joined result.
				textChunks[i] = onGui(textChunks[i]);
			}
			postGui.AttemptInvoke();

			StringBuilder sb = new StringBuilder();
			// A line break is added between chunks but not after the last, mirroring the newlines
			// removed when splitting.
			for (int i = 0; i < textChunks.Count; i++) {
				sb.Append(textChunks[i]);
				if (i < textChunks.Count - 1) {
					sb.AppendLine();
				}
			}

			return sb.ToString();
		}
	}
}
