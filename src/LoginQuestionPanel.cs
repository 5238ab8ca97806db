/*
 * Lets the player pick a security question from a dropdown and type an answer. Continue is enabled
 * only when a question is chosen and the answer is at least one character. Initialise(id, locked)
 * can preselect a known question; when the id resolves, the panel goes into merge mode.
 * OnBtnContinue reports that merge flag to OnContinue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class LoginQuestionPanel : MonoBehaviour
{
    private ComboPanel m_QuestionDropdown;
    private string m_QuestionId;
    private string m_Title;
    private RectButton m_BtnDrop;
    private InputField m_InputAnswer;
    private Text m_TxtError;
    private RectButton m_BtnContinue;

    public System.Action OnBack = () => { };
    public System.Action<bool> OnContinue = arg => { };

    private string m_ChosenQuestion;

    /// <summary>
    /// True only when Initialise(id, locked) found data for the given id; each call to Initialise()
    /// resets it.
    /// </summary>
    private bool m_IsMerge;

    public string Answer
    {
        get { return m_InputAnswer.text; }
    }

    public string ChosenQuestion
    {
        get { return m_ChosenQuestion; }
    }

    private LoginQuestionComboData m_ComboData;

    private void Awake()
    {
        m_QuestionDropdown = transform.FindComponent<ComboPanel>("QuestionPanel");
        m_QuestionDropdown.Selected += OnQuestionSelected;

        m_BtnDrop = m_QuestionDropdown.transform.FindComponent<RectButton>("Title/Button");

        m_InputAnswer = transform.FindComponent<InputField>("BtnAnswer/Input");

        m_TxtError = transform.FindComponent<Text>("TxtError");
        m_BtnContinue = transform.FindComponent<RectButton>("BtnContinue");

        // Built before Initialise sets the title and id; it is used only for the GetData lookup.
        m_ComboData = new LoginQuestionComboData(m_Title, m_QuestionId);
        m_InputAnswer.text = string.Empty;
        m_ChosenQuestion = string.Empty;
    }

    public void Initialise()
    {
        m_IsMerge = false;

        // Default question id and placeholder title; they are used when no known id is supplied.
        m_QuestionId = "lcd1";
        m_Title = "Pick a Question";

        m_BtnContinue.Toggle(false);
        m_TxtError.text = string.Empty;

    }

    /// <summary>
    /// When locked, the answer and chosen question typed earlier are kept. A resolved id still
    /// clears the answer.
    /// </summary>
    public void Initialise(string id, bool locked)
    {
        if (locked == false)
        {
            m_InputAnswer.text = string.Empty;
            m_ChosenQuestion = string.Empty;
            
        }

        // Resets merge mode and the defaults on every call, so a previous merge never carries
        // over.
        Initialise();


        Debug.Log("question ID: " + id);

        // A locked panel hides the dropdown button, so the preselected question cannot be changed.
        m_BtnDrop.SetActive(!locked);

        // An empty id skips the lookup and leaves the placeholder question in place.
        if (id != string.Empty)
        {
            ComboData data = m_ComboData.GetData(id);

            if (data != null)
            {
                Debug.Log("data was not null: " + id);
                m_IsMerge = true;

                m_InputAnswer.text = string.Empty;

                m_QuestionId = id;
                m_ChosenQuestion = m_QuestionId;
                m_Title = data.Text;

                Debug.Log("title = : " + m_Title);
            }
        }
        
        RefreshQuestionPanel();
    }

    private void RefreshQuestionPanel()
    {
        // A fresh combo data is built each time from the current title and id.
        m_QuestionDropdown.Initialise(new LoginQuestionComboData(m_Title, m_QuestionId));
    }

    private void OnQuestionSelected(ComboObject obj)
    {
        m_Title = obj.Item.Text;
        m_QuestionId = obj.Item.Id;
        m_ChosenQuestion = m_QuestionId;
            
        RefreshQuestionPanel();

        // Re-runs validation so Continue reflects the new question at once.
        OnEndEdit();
        
    }


    public void OnBtnAnswer(Interaction eventData)
    {
        m_InputAnswer.ActivateInputField();
    }

    public void OnEndEdit()
    {
        bool valid = false;

        // The answer is not trimmed, so a single space counts as valid.
        if (Answer.Length >= 1)
        {
            valid = true;
            m_TxtError.text = string.Empty;
        }
        else
        {
            m_TxtError.text = "Answer must be atleast 1 character long.";
        }

        if(valid)
        {
            // A valid answer still needs a chosen question before Continue is enabled.
            if (m_ChosenQuestion != string.Empty)
            {
                m_BtnContinue.Toggle(true);
            }
            else
            {
                m_BtnContinue.Toggle(false);
            }
        }
        else
        {
            m_BtnContinue.Toggle(false);
        }

    }

    public void OnBtnBack(Interaction eventData)
    {
        OnBack.AttemptInvoke();
    }

    public void OnBtnContinue(Interaction eventData)
    {
        OnContinue.AttemptInvoke(m_IsMerge);

    }
}
