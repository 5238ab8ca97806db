/*
 * Shows the title and full summary of the selected inbox message, and hides itself when no message
 * is selected. The continue button is hidden for Welcome and Cheat messages. For a Discipline
 * message it raises ToScreen with DisciplineSelectHud, and for any other type it does nothing.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MessageInfoPanel : HudPanel
{
    public event ToScreenHandler ToScreen = delegate { };

    MessageState m_Message;

    GameObject m_Btn;

    Text m_TxtTitle;
    Text m_TxtBody;

    protected override void Awake()
    {
        base.Awake();

        m_TxtTitle = m_Transform.FindComponent<Text>("Info/TxtTitle");
        m_TxtBody = m_Transform.FindComponent<Text>("Info/Body/Txt");

        m_Btn = m_Transform.FindGameObject("Btn");
    }

    public void Initialise(MessageState message)
    {
        Toggle(message != null);
        if (message != null)
        {
            m_TxtBody.text = message.Summary;
            m_TxtTitle.text = message.Name;
            m_Btn.SetActive(message.Type != MessageAreaType.Welcome && message.Type != MessageAreaType.Cheat);
        }
        m_Message = message;
    }

    public void OnBtnContinue(Interaction eventData)
    {
        // m_Message is non-null whenever the panel, and so its button, is visible, because
        // Initialise toggles the panel off for null.
        if (m_Message.Type == MessageAreaType.Discipline)
            ToScreen(typeof(DisciplineSelectHud));
    }
}
