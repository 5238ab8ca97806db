/*
 * Builds a tree of selectable options for a combo control: each node has an id, display text, a
 * selected flag and child nodes whose Parent is set to it during construction. The protected
 * CreateByEnum helpers build such a tree from every value of an enum type and mark the value
 * passed in as selected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class ComboData {
        public ComboData(string id, string text, bool selected) {
            Initialise(id, text, selected, new List<ComboData>());
        }

        public ComboData(string id, string text, bool selected, List<ComboData> subData) {
            Initialise(id, text, selected, subData);
        }

        public bool Selected { get; set; }
        public List<ComboData> SubData { get; private set; }
        public ComboData Parent { get; private set; }

        public string Text { get; private set; }
        public string Id { get; private set; }

        void Initialise(string id, string text, bool selected, List<ComboData> subData) {
            SubData = subData;
            Selected = selected;
            Text = text;
            Id = id;

            // The list passed in is kept as the same reference, not copied; a node placed in two
            // lists ends up with the later parent.
            subData.ForEach(s => s.Parent = this);
        }

        protected ComboData CreateByEnum<T>(string key, string title, T selected, Color colour) {
            List<ComboData> data = CreateByEnum<T>(selected);
            // For title "Size" and selected value Large the parent's text becomes "Size: "
            // followed by the localised, recoloured Large; the parent itself is never marked
            // selected.
            title += ": " + selected.ToLocalisedString().Recolour(colour);
            return new ComboData(key, title, false, data);
        }

        protected List<ComboData> CreateByEnum<T>(T selected) {
            List<T> values = Utilities.GetValues<T>();
            List<ComboData> data = new List<ComboData>(values.Count);

            foreach(T option in values) {
                // Each child's id is the value's ToString, so callers can match the id back to the
                // enum value by name.
                string key = option.ToString();
                string text = option.ToLocalisedString();
                // Exactly the value equal to the selected argument is flagged, and each other
                // child is created unselected.
                bool selectedTemp = option.Equals(selected);
                data.Add(new ComboData(key, text, selectedTemp));
            }

            return data;
        }
    }
}
