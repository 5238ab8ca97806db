/*
 * Drives a PIN entry screen. The number buttons build a PIN of up to eight digits in a text field.
 * Confirm sends the PIN to a web endpoint as a query parameter, and the JSON reply either loads
 * the "Start" scene or brings back the keypad with an error message. The keypad and loading
 * objects are swapped around the request, so only one shows while a request is outstanding. Awake
 * must find the named children before Start clears them, and every button clears the message text.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using MMAF.Backend;
using LanbeTia.Unity.Json;

// ----------------------------------------------
// Authenticate Hud
// ----------------------------------------------
public class AuthenticateHud : MonoBehaviour
{
	// Private Variables
	private GameObject m_Loading;
	private GameObject m_Numbers;
	
	private Text m_TxtMessage;
	private Text m_TxtPin;

	// ----------------------------------------------
	// MonoBehaviour Functions
	// ----------------------------------------------
	private void Awake()
	{
		m_TxtMessage = transform.FindComponent<Text>("TxtMessage");
		m_TxtPin = transform.FindComponent<Text>("TxtPin");

		m_Loading = transform.FindGameObject("Loading");
		m_Numbers = transform.FindGameObject("Numbers");
	}
	private void Start()
	{
		m_TxtMessage.text = string.Empty;
		m_TxtPin.text = string.Empty;
		m_Loading.SetActive(false);
	}

	// ----------------------------------------------
	// Button Functions
	// ----------------------------------------------
	public void OnNumberSelected(int number)
	{
		// Digits past the eighth are dropped without notice, but the message is still cleared
		// below.
		if (m_TxtPin.text.Length < 8)
		{
			m_TxtPin.text += number.ToString();
		}

		m_TxtMessage.text = string.Empty;
	}
	public void OnBtnBackspace()
	{
		string pin = m_TxtPin.text;

		// Remove a char if there is one to remove
		if (pin.Length > 0)
		{
			m_TxtPin.text = pin.Substring(0, pin.Length - 1);
		}

		m_TxtMessage.text = string.Empty;
	}
	public void OnBtnConfirm()
	{
		// Hide nums, show loading
		m_Numbers.SetActive(false);
		m_Loading.SetActive(true);

		// Attempt to login
		StartCoroutine(DoRequest(m_TxtPin.text));

		m_TxtMessage.text = string.Empty;
		// The field is cleared after StartCoroutine has already taken the PIN as its argument, so
		// the request still carries the entered digits.
		m_TxtPin.text = string.Empty;
	}

	// ----------------------------------------------
	// Private Functions
	// ----------------------------------------------
	private IEnumerator DoRequest(string pin)
	{
		WWW request = new WWW("https://auth.example/pin.php?pin=" + pin);
		yield return request;

		// Wait safely
		yield return new WaitForSeconds(0.5f);
		// Only decoding and result handling are guarded. Any exception, including a reply with
		// neither "return" nor "reason", ends in SecurityFail with the generic message and the
		// keypad shown again.
		try
		{
			// Decode the response
			ProcessResult(JsonDecoder.Decode(request.text));
		}
		catch (Exception)
		{
			// Failed miserably
			SecurityFail("Failed: Unknown error");
		}
	}
	private void ProcessResult(JsonObject json)
	{
		// Check to see if it's been a success
		if (json.Contains("return") == true &&
			json["return"].String == "pass")
		{
			SecurityPass();
		}
		else
		{
			// Reached when "return" is missing or is not "pass". The server's "reason" text
			// becomes the shown message.
			SecurityFail(json["reason"].String);
		}
	}

	// ----------------------------------------------
	// Concrete Functions
	// ----------------------------------------------
	private void SecurityPass()
	{
		// Load the start screen scene
		Application.LoadLevel("Start");
	}
	private void SecurityFail(string message)
	{
		// Show nums, hide loading
		m_Numbers.SetActive(true);
		m_Loading.SetActive(false);
		m_TxtMessage.text = message;
	}
}
