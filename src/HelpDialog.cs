/*
 * Shows build and account details and hands the player over to the Helpshift SDK for FAQs and
 * support conversations. Start fills the text fields found in Awake and then logs the device into
 * the SDK, so the two buttons depend on Start having run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HelpDialog : Dialog
{
	private Text m_TxtPlatform;
	private Text m_TxtVersion;
	private Text m_TxtHost;
	private Text m_TxtId;
	
	private Helpshift.HelpshiftSdk m_Support;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_TxtPlatform = m_Transform.FindComponent<Text>("TxtPlatform");
		m_TxtVersion = m_Transform.FindComponent<Text>("TxtVersion");
		m_TxtHost = m_Transform.FindComponent<Text>("TxtHost");
		m_TxtId = m_Transform.FindComponent<Text>("TxtId");
	}
	
	protected override void Start()
	{
		base.Start();
		
		m_TxtPlatform.text = "Platform: " + Application.unityVersion;
		m_TxtVersion.text = "Version: " + Application.version;
		m_TxtHost.text = "Host: " + Server.Instance.ServerName;
		m_TxtId.text = "ID: " + GameState.User.Id;

		m_Support = Helpshift.HelpshiftSdk.getInstance();
		
		// When no email is stored, the literal "Email" is sent in its place.
		var email = string.IsNullOrEmpty(GameState.User.Email) ? "Email" : GameState.User.Email; 
		
		// The device's unique identifier is the login key, sent with a fixed name.
		m_Support.login(SystemInfo.deviceUniqueIdentifier, "Name", email);
		
		m_Support.setSDKLanguage("en");
	}
	
	public void OnBtnFAQs(Interaction eventData)
	{
		Debug.Log("Show FAQs clicked !!\n");

		m_Support.showFAQs();
	}

	public void OnBtnConversation(Interaction eventData)
	{
		Debug.Log("Show Conversation clicked !!\n");

		m_Support.showConversation();
	}
}
