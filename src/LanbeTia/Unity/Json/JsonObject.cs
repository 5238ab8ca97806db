using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LanbeTia.Unity.Json
{
	/// <summary>
	/// One JSON value: an object, an array, a string, a number, a bool or null. Saves and server
	/// messages are built from these and written out with ToString; JsonDecoder reads them back.
	/// </summary>
	public class JsonObject
	{
		#region Fields

		private JObjectKind m_Kind;
		private Dictionary<string, JsonObject> m_Object;
		private List<JsonObject> m_Array;
		private string m_String;
		private bool m_Boolean;

		/// <summary>
		/// Whole numbers are kept in m_Whole so that longs (ticks, ids) keep every digit; other
		/// numbers are kept in m_Number.
		/// </summary>
		private bool m_IsWhole;
		private long m_Whole;
		private double m_Number;

		#endregion

		#region Constructors

		internal JsonObject()
		{
			m_Kind = JObjectKind.Null;
		}

		public JsonObject(Dictionary<string, JsonObject> value)
		{
			m_Kind = value == null ? JObjectKind.Null : JObjectKind.Object;
			m_Object = value;
		}

		public JsonObject(List<JsonObject> value)
		{
			m_Kind = value == null ? JObjectKind.Null : JObjectKind.Array;
			m_Array = value;
		}

		public JsonObject(string value)
		{
			m_Kind = value == null ? JObjectKind.Null : JObjectKind.String;
			m_String = value;
		}

		public JsonObject(bool value)
		{
			m_Kind = JObjectKind.Boolean;
			m_Boolean = value;
		}

		public JsonObject(long value)
		{
			m_Kind = JObjectKind.Number;
			m_IsWhole = true;
			m_Whole = value;
			m_Number = value;
		}

		public JsonObject(int value) : this((long)value)
		{
		}

		public JsonObject(double value)
		{
			m_Kind = JObjectKind.Number;
			m_Number = value;
		}

		/// <summary>
		/// Goes through the float's shortest text so 0.1f is written as 0.1, not as its double
		/// expansion.
		/// </summary>
		public JsonObject(float value) : this(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))
		{
		}

		#endregion

		#region Accessors

		public JObjectKind Kind { get { return m_Kind; } }

		/// <summary>
		/// The members by key, or null when this is not an object.
		/// </summary>
		public Dictionary<string, JsonObject> Object { get { return m_Object; } }

		/// <summary>
		/// The items in order, or null when this is not an array.
		/// </summary>
		public List<JsonObject> Array { get { return m_Array; } }

		/// <summary>
		/// The text of a string value, or null for any other kind.
		/// </summary>
		public string String { get { return m_String; } }

		/// <summary>
		/// The number held, cut to a whole number; 0 when this is not a number.
		/// </summary>
		public long Long { get { return m_IsWhole ? m_Whole : (long)m_Number; } }

		public int Int { get { return (int)Long; } }

		public double Double { get { return m_Number; } }

		public float Float { get { return (float)m_Number; } }

		/// <summary>
		/// The value of a bool, false for any other kind.
		/// </summary>
		public bool Boolean { get { return m_Boolean; } }

		/// <summary>
		/// Number of members of an object or items of an array; 0 for other kinds.
		/// </summary>
		public int Count
		{
			get
			{
				if (m_Kind == JObjectKind.Object)
				{
					return m_Object.Count;
				}
				if (m_Kind == JObjectKind.Array)
				{
					return m_Array.Count;
				}
				return 0;
			}
		}

		/// <summary>
		/// The member under key, or null when this object has no such member.
		/// </summary>
		public JsonObject this[string key]
		{
			get
			{
				JsonObject value = null;
				if (m_Object != null)
				{
					m_Object.TryGetValue(key, out value);
				}
				return value;
			}
		}

		/// <summary>
		/// The item at index of an array.
		/// </summary>
		public JsonObject this[int index]
		{
			get { return m_Array[index]; }
		}

		public bool Contains(string key)
		{
			return m_Object != null && m_Object.ContainsKey(key);
		}

		#endregion

		#region Writing

		/// <summary>
		/// The value as compact JSON text.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			Write(builder, null, 0);
			return builder.ToString();
		}

		/// <summary>
		/// The value as JSON text laid out over lines with tab indents, for reading.
		/// </summary>
		public string ToPrettyString()
		{
			var builder = new StringBuilder();
			Write(builder, "\t", 0);
			return builder.ToString();
		}

		private void Write(StringBuilder builder, string indent, int depth)
		{
			switch (m_Kind)
			{
				case JObjectKind.Object:
					builder.Append('{');
					var first = true;
					foreach (var pair in m_Object)
					{
						if (!first)
						{
							builder.Append(',');
						}
						first = false;
						NewLine(builder, indent, depth + 1);
						WriteString(builder, pair.Key);
						builder.Append(indent == null ? ":" : ": ");
						WriteValue(builder, pair.Value, indent, depth + 1);
					}
					if (m_Object.Count > 0)
					{
						NewLine(builder, indent, depth);
					}
					builder.Append('}');
					break;

				case JObjectKind.Array:
					builder.Append('[');
					for (var i = 0; i < m_Array.Count; i++)
					{
						if (i > 0)
						{
							builder.Append(',');
						}
						NewLine(builder, indent, depth + 1);
						WriteValue(builder, m_Array[i], indent, depth + 1);
					}
					if (m_Array.Count > 0)
					{
						NewLine(builder, indent, depth);
					}
					builder.Append(']');
					break;

				case JObjectKind.String:
					WriteString(builder, m_String);
					break;

				case JObjectKind.Number:
					builder.Append(m_IsWhole
						? m_Whole.ToString(CultureInfo.InvariantCulture)
						: m_Number.ToString("R", CultureInfo.InvariantCulture));
					break;

				case JObjectKind.Boolean:
					builder.Append(m_Boolean ? "true" : "false");
					break;

				default:
					builder.Append("null");
					break;
			}
		}

		/// <summary>
		/// A null entry in a list or dictionary is written as JSON null.
		/// </summary>
		private static void WriteValue(StringBuilder builder, JsonObject value, string indent, int depth)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else
			{
				value.Write(builder, indent, depth);
			}
		}

		private static void NewLine(StringBuilder builder, string indent, int depth)
		{
			if (indent != null)
			{
				builder.Append('\n');
				for (var i = 0; i < depth; i++)
				{
					builder.Append(indent);
				}
			}
		}

		private static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (var c in text)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					default:
						if (c < ' ')
						{
							builder.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}

		#endregion
	}
}
