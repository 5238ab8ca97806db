/*
 * A dialog with one text field and a title. Callers fill it through SetDefaultText and
 * SetMaxLength, and the primary button passes the typed text to EditComplete subscribers before
 * the dialog closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class EditTextDialog:Dialog
{
	/// <summary>
	/// Starts with an empty handler so OnBtnPrimary can raise it even when nothing has subscribed.
	/// </summary>
	public event System.Action<string> EditComplete = arg=>{}; 
	private InputField m_InputField;
	private Text m_TxtEditTitle;
	
	protected override void Awake()
	{
		base.Awake();
		m_TxtEditTitle = m_Transform.FindComponent<Text>("BtnEdit/TxtInputTitle");
		m_InputField = m_Transform.FindComponent<InputField>("BtnEdit/EditField");
	}
	protected override void Start()
	{
		base.Start();
		m_InputField.Select();
	}
	public void SetDefaultText(string title,string defaultText)
	{
		m_InputField.text = defaultText;
		m_TxtEditTitle.text = title;
	}
	public void SetMaxLength(int length)
	{
		m_InputField.characterLimit = length;
	}
	public override void OnBtnPrimary(Interaction eventData)
	{
		EditComplete(m_InputField.text);
		Close();
	}
	public void OnEndEdit(string text)
	{
		Debug.Log("Edit finished. Text is now: "+text+"\n", this);
	}
	
	public void OnBtnInput(Interaction eventData)
	{

	}
}
