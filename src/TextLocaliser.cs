/*
 * Sets the required Text on this object from the serialized localisation key once in Awake,
 * optionally uppercasing it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLocaliser : MonoBehaviour
{
    [SerializeField] private string m_LocalisationKey;
    [SerializeField] private bool m_UpperCase;

    private void Awake()
    {
        var text = GetComponent<Text>();
        text.LocaliseText(m_LocalisationKey);

        if (m_UpperCase)
            text.ToUpper();
    }
}
