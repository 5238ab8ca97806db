/*
 * Counts a Text's integer value towards a goal in steps of m_Speed, one step every m_TickSpeed
 * seconds. The text must hold an integer when Awake runs, or Int32.Parse throws.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class ValueTicker : MonoBehaviour
{
    [SerializeField]
    private float m_TickSpeed;

    [SerializeField]
    private int m_Speed;

    private Text m_Text;
    private int m_Goal;
    private int m_Current;
    private int m_Direction = 1;

    public string Text
    {
        get
        {
            return m_Text.text;
        }
    }

    private void Awake()
    {
        m_Text = GetComponent<Text>();

        m_Current = Int32.Parse(m_Text.text);
        m_Goal = m_Current;
    }

    public void ChangeValue(int goal, bool instant = false)
    {
        if(instant == false)
        {
            // A new goal given mid-count first snaps to the old goal, so each count starts from a
            // fully shown value.
            if(m_Current != m_Goal)
            {
                m_Current = m_Goal;
                m_Text.text = m_Current.ToString();
            }
            
            StopAllCoroutines();

            m_Goal = goal;

            if(m_Goal >= m_Current)
            {
                m_Direction = 1;
            }
            else
            {
                m_Direction = -1;
            }

            if(m_Current != m_Goal)
            {
                StartCoroutine(UpdateValue());
            }
        }
        else
        {
            // The instant path leaves m_Current unchanged, so the next animated call snaps to this
            // goal before it starts counting.
            m_Goal = goal;
            m_Text.text = goal.ToString();
        }
    }

    private IEnumerator UpdateValue()
    {
        m_Current += m_Direction * m_Speed;

        // Overshoot is clamped: current 95, goal 100 and speed 10 give 105, which becomes 100.
        if((m_Direction > 0 && m_Current > m_Goal) || (m_Direction < 0 && m_Current < m_Goal))
            m_Current = m_Goal;

        m_Text.text = m_Current.ToString();

        yield return new WaitForSeconds(m_TickSpeed);
        
        if(m_Current != m_Goal)
        {
            StartCoroutine(UpdateValue());
        }
    }
}
