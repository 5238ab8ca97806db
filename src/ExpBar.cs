/*
 * Sets up an experience bar that pairs itself with a child ProgressBar named "Previous".
 * Initialise gives both bars the same maximum and value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpBar : ProgressBar
{
    private ProgressBar m_Previous;

    protected override void Awake()
    {
        base.Awake();
        m_Previous = transform.FindComponent<ProgressBar>("Previous");
    }
    
    public void Initialise(int exp, int maxExp)
    {
        m_Previous.SetMax(maxExp);
        SetMax(maxExp);

        m_Previous.IncreaseTo(exp, 0f, 0f, null);
        IncreaseTo(exp, 0f, 0f, null);
    }
}
