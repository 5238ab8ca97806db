/*
 * Builds a pie chart from stacked Image slices cloned from a hidden template that Awake finds, so
 * Awake must run first. Initialise destroys the previous slices, then gives each value a slice
 * whose fill amount is the running share of the total. Each new slice becomes the first sibling,
 * so the larger, later fills sit behind the earlier ones and each shows only its own portion.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanbeTia.Unity.Mmaf
{
  public class PieChart : MonoBehaviour
  {
    private class PieSlice
    {
      private RectTransform m_Rect;
      private Image m_ImgBg;

      public PieSlice(RectTransform root, RectTransform parent)
      {
        root.SetParent(parent, false);
        root.anchoredPosition = Vector3.zero;
        root.SetAsFirstSibling();

        m_ImgBg = root.GetComponent<Image>();
        m_Rect = root;
      }

      public void Initialise(float value, Color colour)
      {
        m_ImgBg.fillAmount = value;
        m_ImgBg.color = colour;
      }

      public void Destroy()
      {
        UnityEngine.Object.Destroy(m_Rect.gameObject);
      }
    }

    private RectTransform m_SliceParent;
    private List<PieSlice> m_Slices;
    private GameObject m_Clone;

    protected virtual void Awake()
    {
      m_SliceParent = transform.FindRect("Slices");
      m_Clone = transform.FindGameObject("Slice");
      m_Slices = new List<PieSlice>();

      m_Clone.SetActive(false);
    }

    /// <summary>
    /// Initialise the specified data list.
    /// </summary>
    public virtual void Initialise(List<float> data, List<Color> colours)
    {
      // When the values sum to zero, the slice parent is hidden and the existing slices are left
      // untouched.
      bool state = data.Sum() != 0f;
      m_SliceParent.SetActive(state);

      // anything to display?
      if (state)
      {
        // Destroy existing
        m_Slices.ForEach(obj => obj.Destroy());
        m_Slices = new List<PieSlice>();

        // Validate
        data = ValidateData(data);

        // Total
        float total = data.Sum();
        float scan = 0f;

        // The template is switched on only while cloning so the copies come out active; it is
        // hidden again after the loop.
        m_Clone.SetActive(true);

        // Setup
        for (int i = 0; i < data.Count; ++i)
        {
          // Example: data 1, 1, 2 gives a total of 4 and fill amounts 0.25, 0.5 and 1.0.
          scan += data[i] / total;

          Color colour = colours[MathsExtensions.Clamp(i, colours)];
          GameObject slice = Utilities.Clone(m_Clone);

          slice.name = "Slice " + (i + 1);

          m_Slices.Add(new PieSlice(slice.GetRect(), m_SliceParent));
          m_Slices[i].Initialise(scan, colour);
        }

        m_Clone.SetActive(false);
      }
    }

    /// <summary>
    /// Normalises the data when all of the values are 0.
    /// </summary>
    protected static List<float> ValidateData(List<float> data)
    {
      if (data.Sum() == 0)
      {
        Debug.LogWarning("Provided all zeroes, normalising data\n");

        for (int i = 0; i < data.Count; ++i)
        {
          data[i] = 1f;
        }
      }

      return data;
    }
  }
}
