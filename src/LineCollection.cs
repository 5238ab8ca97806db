/*
 * Recolours every UI image found under this object as one set: Highlight gives all of them the
 * highlight colour except the listed indices, which get the standard colour, and ResetLines
 * returns all of them to standard.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LineCollection : MonoBehaviour
{
    [SerializeField] private Color m_HighlightColour;
    [SerializeField] private Color m_StandardColour;

    private List<Image> m_Lines;

    private void Awake()
    {
        m_Lines = transform.FindComponents<Image>();
    }

    public void Highlight(params int[] ignoreIndex)
    {
        var indices = ignoreIndex.ToList();
        for (int i = 0; i < m_Lines.Count; ++i)
        {
            if (!indices.Contains(i))
            {
                m_Lines[i].color = m_HighlightColour;
            }
            else
            {
                m_Lines[i].color = m_StandardColour;
            }
        }
    }

    public void ResetLines()
    {
        m_Lines.ForEach(l => l.color = m_StandardColour);
    }
}
