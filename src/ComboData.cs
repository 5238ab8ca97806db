/*
 * Tree of selectable entries that feeds the combo menu, where each node has an id, display text, a
 * selected flag, its children and a link to its parent. Subclasses build trees from enum values:
 * one child per value, with only the value equal to the chosen one marked selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ComboData
{
    public bool Selected { get; set; }
    public List<ComboData> SubData { get; private set; }
    public ComboData Parent { get; private set; }
    public string Text { get; private set; }
    public string Id { get; private set; }

    public ComboData(string id, string text, bool selected)
    {
        Initialise(id, text, selected, new List<ComboData>());
    }

    public ComboData(string id, string text, bool selected, List<ComboData> subData)
    {
        Initialise(id, text, selected, subData);
    }

    private void Initialise(string id, string text, bool selected, List<ComboData> subData)
    {
        SubData = subData;
        Selected = selected;
        Text = text;
        Id = id;

        // Links each child passed in back to this node.
        subData.ForEach(s => s.Parent = this);
    }

    protected ComboData CreateByEnum<T>(string key, string title, T selected, Color colour)
    {
        var subItems = CreateByEnum(selected);
        // The heading shows the current choice, for example "Sort: Price" with "Price" recoloured.
        title = title + ": " + selected.ToLocalisedString().Recolour(colour);

        return new ComboData(key, title, false, subItems);
    }

    /// <summary>
    /// Builds one unselected entry per enum value, except the one equal to selected, which is
    /// marked; the value's ToString becomes its id.
    /// </summary>
    protected List<ComboData> CreateByEnum<T>(T selected)
    {
        var values = Utilities.GetValues<T>();
        var data = new List<ComboData>(values.Count);

        foreach (var type in values)
        {
            var id = type.ToString();
            var text = type.ToLocalisedString();
            var state = type.Equals(selected);

            data.Add(new ComboData(id, text, state));
        }

        return data;
    }
}
