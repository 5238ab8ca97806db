/*
 * Shows exactly one of two objects, m_On when the state is true and m_Off otherwise, and returns
 * to the inspector default each time the component is enabled.
 */
using UnityEngine;

public class ObjectToggler : MonoBehaviour
{
    [SerializeField]
    private GameObject m_On;

    [SerializeField]
    private GameObject m_Off;

    [SerializeField]
    private bool m_DefaultState = true;

    private void OnEnable()
    {
        SetState(m_DefaultState);
    }
    
    public void SetState(bool state)
    {
        m_Off.SetActive(!state);
        m_On.SetActive(state);
    }
}
