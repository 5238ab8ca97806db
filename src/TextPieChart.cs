/*
 * Extends PieChart by writing a title and a coloured value into each found Text before building
 * the slices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextPieChart : PieChart
{
    private List<Text> m_Text;

    protected override void Awake()
    {
        base.Awake();
        m_Text = this.FindComponents<Text>("Text");
    }

    public void Setup(List<float> data, List<Color> colours, List<string> titles)
    {
        for (int i = 0; i < titles.Count; i++)
        {
            string title = titles[i];
            // Data values are truncated to int before formatting, so 42.9 shows as 42.
            var val = ((int)data[i]).ToString(2).Recolour(colours[i]);

            m_Text[i].text = title + "\n" + val + "%";
        }

        Initialise(data, colours);
    }
}
