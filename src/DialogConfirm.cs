/*
 * Adds a secondary button to the base dialog, with its own event, text key and sprite colour. When
 * no listener is subscribed, a press on it falls back to the close handling.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class DialogConfirm : Dialog
{
    public event Action BtnSecondary;

    protected RectButton m_BtnSecondary;
    protected Text m_TxtBtnSecondary;

    // One button sprite per ButtonColour, in the enum's order
    [SerializeField] private List<Sprite> m_BtnColours;

    protected override void Awake()
    {
        base.Awake();

        m_BtnSecondary = m_Transform.FindComponent<RectButton>("BtnSecondary");
        m_TxtBtnSecondary = m_Transform.FindComponent<Text>("BtnSecondary/Txt");
    }

    public void SetBtnSecondaryText(string key)
    {
        // For example, the key "cancel" becomes "dialog-cancel-button".
        var str = string.Format("dialog-{0}-button", key);
        m_TxtBtnSecondary.LocaliseText(str);
    }

    public virtual void OnBtnSecondary(Interaction eventData)
    {
        // Unlike the primary handler, this handler does not disable the button itself; only the
        // OnBtnClose fallback does.
        if (BtnSecondary == null)
        {
            OnBtnClose(eventData);
        }
        else
        {
            BtnSecondary();
        }
    }

    /// <summary>
    /// Gives the secondary button the sprite of the colour; a dialog without colour sprites keeps
    /// its own.
    /// </summary>
    public void ChangeBtnSecondaryColour(ButtonColour colour)
    {
        var image = m_BtnSecondary.GetComponent<Image>();
        // The colour's numeric value must index into the sprite list; for example, value 2 needs
        // at least three sprites. Otherwise the sprite is left unchanged.
        if (image != null && m_BtnColours != null && (int)colour < m_BtnColours.Count)
        {
            image.sprite = m_BtnColours[(int)colour];
        }
    }

    public void ToggleSecondaryButton(bool state)
    {
        m_BtnSecondary.Toggle(state);
    }
}
