/*
 * Checks a chosen username in two views: "Attempting" holds the input, and "Found" shows an
 * existing account with that name. Input is trimmed and must be 3 to 15 characters with no spaces
 * before Continue is enabled. The check sends the name to Kimura. A match switches to Found and
 * stores the account's question and id; no match hides both views and raises OnCheckedUsername
 * with an empty string. An error shows Kimura.Message. OnBtnIsMe then raises OnCheckedUsername
 * with the stored question, and OnBtnNotMe returns to the input view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class UsernameStatePanel : MonoBehaviour
{
    
    private const int MinUsernameLength = 3;
    private const int MaxUsernameLength = 15;

    private RectTransform m_Attempting;
    private RectButton m_BtnContinue;
    private InputField m_InputUsername;

    private RectTransform m_Found;
    private Text m_TxtUsername;

    private Text m_TxtFail;

    public System.Action<string> OnCheckedUsername = arg => { };

    private string m_FoundQuestion;

    public string Username
    {
        get { return m_InputUsername.text; }
    }

    /// <summary>
    /// Id of the existing account that matched the checked name; set only when the check finds a
    /// match.
    /// </summary>
    public string ConflictedUserId { get; private set; }

    private void Awake()
    {
        m_Attempting = transform.FindRect("Attempting");

        m_InputUsername = m_Attempting.FindComponent<InputField>("BtnUsername/Input");

        m_BtnContinue = m_Attempting.FindComponent<RectButton>("BtnContinue");

        m_TxtFail = m_Attempting.FindComponent<Text>("TxtFail");

        m_Found = transform.FindRect("Found");

        m_TxtUsername = m_Found.FindComponent<Text>("TxtInfo");
    }


    private void Start()
    {
        m_FoundQuestion = string.Empty;
        Initialise();
    }

    public void Initialise()
    {
        m_Attempting.SetActive(true);
        m_Found.SetActive(false);

        ToggleContinue(false);
        m_TxtFail.SetActive(false);

        OnEndEdit();
    }

    private void ToggleContinue(bool state)
    {
        m_BtnContinue.Toggle(state);
    }

    public void OnBtnUsername(Interaction eventData)
    {
        m_InputUsername.ActivateInputField();
    }

    public void OnEndEdit()
    {
        // Example: "  ab " trims to "ab", length 2, which gives the length message.
        string input = Username.Trim();

        bool valid = false;
        string message = string.Empty;
        // Empty input is invalid but sets no message, so the fail text is shown blank.
        if (input != string.Empty)
        {
            if (input.Length >= MinUsernameLength && input.Length <= MaxUsernameLength)
            {
                // Spaces can only be inside the name here, e.g. "john doe", because the ends were
                // trimmed.
                if (input.Contains(" ") == false)
                {
                    valid = true;
                }
                else
                {
                    message = "Username cannot contain Spaces";
                }
            }
            else
            {
                message = "Username must be between " + MinUsernameLength + " and " + MaxUsernameLength + " characters in length.";
            }
        }

        if (valid)
        {
            m_TxtFail.SetActive(false);
            ToggleContinue(true);
        }
        else
        {
            m_TxtFail.SetActive(true);
            m_TxtFail.text = message;
            ToggleContinue(false);
        }
    }

    public void OnBtnCheckUsername(Interaction eventData)
    {

        // The callbacks below re-check for a destroyed component, since the check finishes later.
        if (this != null)
        {
            
            m_FoundQuestion = string.Empty;
            
            // The check sends the trimmed text that was validated.
            string username = Username.Trim();
            MonoSingleton<Kimura>.Instance.CheckUsername(username,
                delegate (string question, string id)
                {
                    if (this != null)
                    {

                        // An empty question from the check is replaced with the fixed id "lcd6".
                        m_FoundQuestion = question != string.Empty ? question : "lcd6";
                        ConflictedUserId = id;

                        m_Attempting.SetActive(false);
                        m_Found.SetActive(true);

                        m_TxtUsername.text = "The Username:\n" + username;
                    }

                }, delegate ()
                {

                    if (this != null)
                    {
                        m_Attempting.SetActive(false);
                        m_Found.SetActive(false);
                        // No existing account: both views are hidden and the caller receives an
                        // empty question.
                        OnCheckedUsername.Invoke(string.Empty);
                    }

                }, delegate
                {
                    if (this != null)
                    {
                        m_TxtFail.SetActive(true);
                        m_TxtFail.text = Kimura.Message;
                    }

                });

        }

    }

    public void OnBtnNotMe(Interaction eventData)
    {
        m_Attempting.SetActive(true);
        m_Found.SetActive(false);
    }

    public void OnBtnIsMe(Interaction eventData)
    {
        m_Attempting.SetActive(false);
        m_Found.SetActive(false);

        // Passes the stored question, or its fallback, for the caller to ask.
        OnCheckedUsername.Invoke(m_FoundQuestion);
    }
}
