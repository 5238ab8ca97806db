/*
 * Adds a fight button to the base dialog, with its own event and text key, falling back to the
 * close handling when no listener is subscribed.
 */
using UnityEngine.UI;
using System;

public class DialogFriend : Dialog
{
    public event Action BtnFight;

    protected RectButton m_BtnFight;
    protected Text m_TxtBtnFight;

    protected override void Awake()
    {
        base.Awake();

        m_BtnFight = m_Transform.FindComponent<RectButton>("BtnFight");
        m_TxtBtnFight = m_Transform.FindComponent<Text>("BtnFight/Txt");
    }

    public void SetBtnFightText(string key)
    {
        var str = string.Format("dialog-{0}-button", key);
        m_TxtBtnFight.LocaliseText(str);
    }

    public virtual void OnBtnFight(Interaction eventData)
    {
        // This handler does not disable the button itself; only the OnBtnClose fallback does.
        if (BtnFight == null)
        {
            OnBtnClose(eventData);
        }
        else
        {
            BtnFight();
        }
    }

    public void ToggleFightButton(bool state)
    {
        m_BtnFight.Toggle(state);
    }
}
