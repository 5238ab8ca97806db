/*
 * Fades every MaskableGraphic under this object from its own starting alpha to one shared target
 * alpha. Awake stores each graphic's current alpha in m_Start at the same index as the graphic.
 * Exclude removes entries from both lists together, Initialise sets the target and can overwrite
 * every start, and Step lerps each graphic.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class FadeTween : Tween
{    
    List<MaskableGraphic> m_Graphics;
    List<float> m_Start;
    float m_Target;

    void Awake()
    {
        m_Graphics = GetComponentsInChildren<MaskableGraphic>().ToList();
        m_Start = new List<float>(m_Graphics.Count);
        m_Graphics.ForEach(obj => m_Start.Add(obj.color.a));
    }

    protected override void Step(float t)
    {
        for (var i = 0; i < m_Graphics.Count; i++)
        {
            // Mathf.Lerp clamps t to 0..1, so t outside that range holds the start or target
            // alpha.
            var alpha = Mathf.Lerp(m_Start[i], m_Target, t);
            m_Graphics[i].SetAlpha(alpha);
        }
    }

    public void Exclude(params string[] names)
    {
        for (int i = 0; i < names.Length; i++)
        {
            int index = m_Graphics.FindIndex(obj => obj.name == names[i]);
            if (index >= 0)
            {
                // Removing at the same index in both lists keeps them aligned; only the first
                // graphic with a matching name is removed for each name.
                m_Graphics.RemoveAt(index);
                m_Start.RemoveAt(index);
            }
            else Debug.LogWarning("Could not find " + names[i], gameObject);
        }
    }

    public void Initialise(float alpha, float? start = null)
    {
        m_Target = alpha;

        if (start != null)
        {
            for (int i = 0; i < m_Start.Count; i++)
            {
                m_Start[i] = start.Value;
            }
        }
    }
}
