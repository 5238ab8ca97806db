using UnityEngine.UI;
using System;

public class DialogConfirm : Dialog
{
    public event Action BtnSecondary;

    protected RectButton m_BtnSecondary;
    protected Text m_TxtBtnSecondary;

    protected override void Awake()
    {
        base.Awake();

        m_BtnSecondary = m_Transform.FindComponent<RectButton>("BtnSecondary");
        m_TxtBtnSecondary = m_Transform.FindComponent<Text>("BtnSecondary/Txt");
    }

    public void SetBtnSecondaryText(string key)
    {
        // Follows the same "dialog-{key}-button" key pattern as the primary button.
        var str = string.Format("dialog-{0}-button", key);
        m_TxtBtnSecondary.LocaliseText(str);
    }

    public virtual void OnBtnSecondary(Interaction eventData)
    {
        // With no listener, the secondary button acts as close; unlike the primary button it does
        // not disable itself first.
        if (BtnSecondary == null)
        {
            OnBtnClose(eventData);
        }
        else
        {
            BtnSecondary();
        }
    }

    public void ToggleSecondaryButton(bool state)
    {
        m_BtnSecondary.Toggle(state);
    }
}
