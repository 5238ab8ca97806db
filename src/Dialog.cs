/*
 * Serves as the base for dialogs. Awake takes the root rect and finds the standard buttons and
 * texts under "Dialog/Main". Show plays the enter transition and then Begin, which raises Opened.
 * Close raises Closing, plays the exit and then calls OnClosed, which asks Dialogger to destroy
 * the dialog and raises Closed. The button handlers disable the pressed button and then raise the
 * subscribed event or fall back to closing. The text setters build localisation keys from fixed
 * patterns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LanbeTia.Unity.Mmaf;

public class Dialog : MonoBehaviour, ITransitionable
{
    public const string TagExtra = "Dialog2";
    public const string Tag = "Dialog";

    #region Events

    /// <summary>
    /// Opened, Closed and Closing start with an empty delegate so they can be raised without a null
    /// check. BtnPrimary and BtnClose start without one, because the handlers use null to mean no
    /// listener.
    /// </summary>
    public event Action Opened = delegate { };

    public event Action BtnPrimary;
    public event Action BtnClose;

    public event Action Closed = delegate { };

    /// <summary>
    /// Raised when Close begins, before the exit transition; Closed follows once it has played.
    /// </summary>
    public event Action Closing = delegate { };

    #endregion

    #region Fields

    protected AnimationPlayer m_Animation;

    protected RectTransform m_Transform;
    protected RectTransform m_Root;
    protected RectTransform m_RectRoot;
    protected RectTransform m_RectContent;

    /// <summary>
    /// The direction the dialog last transitioned in; dialogs that track it set it.
    /// </summary>
    protected TransitionDirection m_Direction;

    protected RectButton m_BtnPrimary;
    protected RectButton m_BtnClose;

    protected Text m_TxtBtnPrimary;
    protected Text m_TxtSubtitle;
    protected Text m_TxtTitle;
    protected Text m_TxtBody;

    #endregion

    #region Params

    public virtual bool AutoPlay
    {
        get { return true; }
    }

    public virtual bool PlaySfx
    {
        get { return true; }
    }

    #endregion

    protected virtual void Awake()
    {
        // m_Root and m_RectRoot are the same root rect, and m_Transform and m_RectContent are the
        // same content rect. Subclasses find their own children relative to the content rect.
        m_RectRoot = m_Root = transform.ToRect();
        m_Animation = GetComponent<AnimationPlayer>();

        m_RectContent = m_Transform = m_Root.FindRect("Dialog/Main");

        m_BtnPrimary = m_Transform.FindComponent<RectButton>("BtnPrimary");
        m_BtnClose = m_Transform.FindComponent<RectButton>("Title/BtnClose");

        // SetTitle and SetText null-check their texts, but ForceTitle, ForceSubtitle, ForceText
        // and SetBtnPrimaryText use their texts directly.
        m_TxtBtnPrimary = m_Transform.FindComponent<Text>("BtnPrimary/Txt");
        m_TxtSubtitle = m_Transform.FindComponent<Text>("Title/TxtSubtitle");
        m_TxtTitle = m_Transform.FindComponent<Text>("Title/TxtTitle");
        m_TxtBody = m_Transform.FindComponent<Text>("Body/Txt");
    }

    protected virtual void Start()
    {

    }

    public virtual void Begin()
    {
        Opened();
    }

    /// <summary>
    /// Enters from the given direction and begins once in. Dialogger shows AutoPlay dialogs
    /// itself; the others call this when their content is ready.
    /// </summary>
    public void Show(TransitionDirection direction)
    {
        Transition(TransitionType.Enter, direction, Begin);
    }

    public void SetTitle(string titleKey, string subtitleKey = null)
    {
        if (m_TxtSubtitle != null)
        {
            // For example, SetTitle("shop") localises "dialog-shop-subtitle" and
            // "dialog-shop-title". SetTitle("shop", "x") uses "dialog-x-subtitle" instead.
            subtitleKey = subtitleKey ?? titleKey;

            var subtitle = string.Format("dialog-{0}-subtitle", subtitleKey);
            m_TxtSubtitle.LocaliseText(subtitle);

            m_TxtSubtitle.ToUpper();
        }

        if (m_TxtTitle != null)
        {
            var title = string.Format("dialog-{0}-title", titleKey);
            m_TxtTitle.LocaliseText(title);

            m_TxtTitle.ToUpper();
        }
    }

    public void ForceTitle(string text, bool upper = true)
    {
        m_TxtTitle.text = text;

        if (upper)
        {
            m_TxtTitle.ToUpper();
        }
    }

    public void ForceSubtitle(string text)
    {
        m_TxtSubtitle.text = text;
        m_TxtSubtitle.ToUpper();
    }

    public void SetText(string key, params object[] args)
    {
        if (m_TxtBody != null)
        {
            // For example, SetText("quit", n) localises "dialog-quit" and passes n on as an
            // argument.
            var str = string.Format("dialog-{0}", key);
            m_TxtBody.LocaliseText(str, args);
        }
    }

    public void ForceText(string text)
    {
        m_TxtBody.text = text;
    }

    public void SetBtnPrimaryText(string key)
    {
        // For example, the key "ok" becomes "dialog-ok-button".
        var str = string.Format("dialog-{0}-button", key);
        m_TxtBtnPrimary.LocaliseText(str);
    }

    public virtual void Transition(TransitionType type, TransitionDirection direction, Action callback = null)
    {
        m_Animation.Play(type, direction, callback);
    }

    public void EnterInstant()
    {
        Transition(TransitionType.Enter, TransitionDirection.None);
    }

    public virtual void Destroy()
    {
        Destroy(gameObject);
    }

    public virtual void Close()
    {
        Closing();
        // The exit always plays in the Forward direction, and OnClosed runs once it has finished.
        Transition(TransitionType.Exit, TransitionDirection.Forward, OnClosed);
    }

    public virtual void OnBtnPrimary(Interaction eventData)
    {
        // The pressed button is made non-interactable before any handling, and nothing in this
        // class enables it again.
        eventData.Button.ToggleInteractable(false);

        // With no primary listener, the press goes to OnBtnClose, which calls Close when it has no
        // listener either.
        if (BtnPrimary == null)
        {
            OnBtnClose(eventData);
        }
        else
        {
            BtnPrimary();
        }
    }

    public virtual void OnBtnClose(Interaction eventData)
    {
        eventData.Button.ToggleInteractable(false);

        if (BtnClose == null)
        {
            Close();
        }
        else
        {
            BtnClose();
        }
    }

    public void OnClosed()
    {
        // The destroy request comes before Closed is raised.
        Dialogger.Instance.DestroyDialog(this);
        Closed();
    }

    public void TogglePrimaryButton(bool state)
    {
        m_BtnPrimary.Toggle(state);
    }

    public void ToggleCloseButton(bool state)
    {
        m_BtnClose.Toggle(state);
    }

    /// <summary>
    /// Same as TogglePrimaryButton under a second name; ToggleBtnClose likewise mirrors
    /// ToggleCloseButton.
    /// </summary>
    public void ToggleBtnPrimary(bool state)
    {
        TogglePrimaryButton(state);
    }

    public void ToggleBtnClose(bool state)
    {
        ToggleCloseButton(state);
    }

    /// <summary>
    /// Drops every Closed listener, so closing after this tells no one.
    /// </summary>
    public void ClearClosed()
    {
        Closed = delegate { };
    }
}
