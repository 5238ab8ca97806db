/*
 * Clickable step marker in the creation flow. It swaps its background sprite to show whether it is
 * selected, and raises Selected with itself when its button is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CreationBreadcrumb : MonoBehaviour
{
    [SerializeField]
    private Sprite m_SelectedBg = null;
    [SerializeField]
    private Sprite m_StandardBg = null;

    private Image m_ImgBg;

    public event Action<CreationBreadcrumb> Selected = arg => { };
    public int Index { get; private set; }

    private void Awake()
    {    
        // The GameObject name is a one-based number, so "3" gives Index 2; a non-numeric name
        // makes int.Parse throw.
        Index = int.Parse(name) - 1;
        m_ImgBg = transform.FindComponent<Image>("Button/ImgBg");
    }

    public void ToggleSelected(bool state)
    {
        m_ImgBg.sprite = state ? m_SelectedBg : m_StandardBg;
    }

    public void OnBtnSelected(Interaction eventData)
    {
        Selected(this);
    }
}
