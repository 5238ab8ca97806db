/*
 * One tile in the message list, showing the short summary, the title, a status label sprite and a
 * welcome effect. PopulateWith fills the tile from its message. Selecting the tile marks an unread
 * message as read and refreshes the label. The delete button hands this tile to the Delete
 * callback, which the owning tile panel sets.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MessageTile : Tile<MessageState>
{
    [SerializeField]
    MessageStatusSprites m_LabelSprites;

    public Action<MessageTile> Delete = delegate { };

    Transform m_Selected;
    Transform m_BtnDelete;

    Image m_ImgLabel;

    Text m_TxtTitle;
    Text m_TxtBody;

    UiEffect m_FxWelcome;

    protected override void Awake()
    {
        base.Awake();

        m_Selected = m_Transform.FindChild("Selected");
        m_BtnDelete = m_Selected.FindChild("BtnDelete");

        m_ImgLabel = m_Transform.FindComponent<Image>("ImgLabel");

        m_TxtTitle = m_Transform.FindComponent<Text>("TxtTitle");
        m_TxtBody = m_Transform.FindComponent<Text>("TxtBody");

        m_FxWelcome = m_Transform.FindComponent<UiEffect>("FxWelcome");
    }

    protected override void PopulateWith(MessageState data)
    {
        m_TxtBody.text = data.ShortSummary;
        m_TxtTitle.text = data.Name;

        UpdateState(data);
        // The welcome effect plays only for an unread Welcome message and is switched off
        // otherwise.
        if (data.Type == MessageAreaType.Welcome && data.Status == MessageStatus.Unread)
        {
            m_FxWelcome.SetActive(true);
            m_FxWelcome.Play();
        }
        else
        {
            m_FxWelcome.SetActive(false);
        }
    }

    public override void ToggleSelected(bool state)
    {
        base.ToggleSelected(state);
        if (state)
        {
            if (Item.Status == MessageStatus.Unread)
            {
                // The status is changed on the message object itself, so a later re-sort of the
                // list places it by its new Read status.
                Item.SetState(MessageStatus.Read);
                UpdateState(Item);
            }

            m_FxWelcome.Stop();
        }

        m_Selected.SetActive(state);
        if (Item != null)
            m_BtnDelete.SetActive(Item.Status != MessageStatus.Unclaimed);
    }

    public void SetOnDelete(Action<MessageTile> callback)
    {
        Delete = callback;
    }

    void UpdateState(MessageState data)
    {
        m_ImgLabel.sprite = m_LabelSprites.GetImage(data.Status);
        // The label is hidden when the status has no sprite.
        m_ImgLabel.SetActive(m_ImgLabel.sprite != null);
    }

    public void OnBtnDelete(Interaction interaction)
    {
        Delete(this);
    }
}
