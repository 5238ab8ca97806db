using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
  public class TextPieChart : PieChart
  {
    private List<Text> m_Text;

    protected override void Awake()
    {
      base.Awake();

      m_Text = transform.FindComponents<Text>("Text");
    }

    /// <summary>
    /// Setup only when styles will definitely change 
    /// (this will completely destroy and recreate all data to obtain smoothness).
    /// </summary>
    public void Setup(List<float> data, List<Color> colours, List<string> titles)
    {
      for (int i = 0; i < titles.Count; ++i)
      {
        string title = titles[i];
        // Titles and values are matched by index, so data and colours must hold at least as many
        // items as titles.
        string colouredValue = ((int)data[i]).ToString(2).Recolour(colours[i]);

        m_Text[i].text = title + "\n" + colouredValue + "%";
      }

      Initialise(data, colours);
    }
  }
}
