using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws stacked radial-fill slices: each slice fills to the running total, and later slices are
/// placed behind earlier ones.
/// </summary>
public class PieChart : MonoBehaviour
{
    private RectTransform m_SliceParent;
    private List<PieSlice> m_Slices;
    private GameObject m_Clone;

    protected virtual void Awake()
    {
        m_SliceParent = this.FindRect("Slices");
        m_Clone = this.FindGameObject("Slice");
        m_Slices = new List<PieSlice>();

        // keep the base 'slice' object hidden.
        m_Clone.SetActive(false);
    }

    public virtual void Initialise(List<float> data, List<Color> colours)
    {
        // When the sum is zero the slices are hidden and old slices stay as they were.
        bool zero = data.Sum() == 0;
        m_SliceParent.SetActive(!zero);

        // don't do anything else if sum is 0.
        if (!zero)
        {
            // clean up pre-existing slices
            m_Slices.ForEach(obj => obj.Destroy());
            m_Slices = new List<PieSlice>();

            // normalise the data if it is all zeroes.
            data = ValidateData(data);

            // do some maths.
            var sum = data.Sum();
            var total = 0f;

            // show the base 'slice' object so its clones are active.
            m_Clone.SetActive(true);

            for (int i = 0; i < data.Count; i++)
            {
                // Fill amounts are cumulative: data 1, 1, 2 gives fills 0.25, 0.5 and 1.
                total += data[i] / sum;
                // Colours are picked through a clamped index, so fewer colours than data values
                // reuse one of the listed colours.
                var colour = colours[MathsExtensions.Clamp(i, colours)];

                // instantiate a slice prefab.
                string name = "Slice " + (i + 1);
                var instance = Utilities.Clone(m_Clone);
                instance.name = name;

                m_Slices.Add(new PieSlice(instance.GetRect(), m_SliceParent));
                m_Slices[i].Initialise(total, colour);
            }

            // hide the base object again.
            m_Clone.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces an all-zero list with ones in place, so the caller's list is changed too.
    /// </summary>
    protected static List<float> ValidateData(List<float> data)
    {
        if (data.Sum() == 0)
        {
            Debug.LogWarning("Provided all zeroes, normalising data\n");

            for (int i = 0; i < data.Count; i++)
                data[i] = 1;
        }

        return data;
    }

    private class PieSlice
    {
        private RectTransform m_Rect;
        private Image m_ImgBg;

        public PieSlice(RectTransform root, RectTransform parent)
        {
            // parent and reset rect position
            root.SetParent(parent, false);
            root.anchoredPosition = Vector3.zero;
            // Each new slice goes first so slices with smaller cumulative fill are drawn on top of
            // larger ones.
            root.SetAsFirstSibling();

            // cache components.
            m_ImgBg = root.GetComponent<Image>();
            m_Rect = root;
        }

        public void Initialise(float value, Color colour)
        {
            // update the fill and colour.
            m_ImgBg.fillAmount = value;
            m_ImgBg.color = colour;
        }

        public void Destroy()
        {
            Object.Destroy(m_Rect.gameObject);
        }
    }
}
