// Stand-in for the HTTP plug-in's header list (HTTP.Headers): names without regard to case, each
// name holding the values added to it in order.
using System;
using System.Collections.Generic;

namespace HTTP
{
    public class Headers
    {
        private readonly Dictionary<string, List<string>> m_Values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Adds one more value under the name; a name added twice is sent twice.
        /// </summary>
        public void Add(string name, string value)
        {
            if (!m_Values.TryGetValue(name, out List<string> values))
            {
                values = new List<string>();
                m_Values.Add(name, values);
            }
            values.Add(value);
        }

        /// <summary>
        /// Replaces every value of the name with this one.
        /// </summary>
        public void Set(string name, string value)
        {
            m_Values[name] = new List<string> { value };
        }

        /// <summary>
        /// The first value of the name, or an empty string when the name is absent.
        /// </summary>
        public string Get(string name)
        {
            if (m_Values.TryGetValue(name, out List<string> values) && values.Count > 0)
            {
                return values[0];
            }
            return string.Empty;
        }

        internal IEnumerable<KeyValuePair<string, List<string>>> All
        {
            get { return m_Values; }
        }
    }
}
