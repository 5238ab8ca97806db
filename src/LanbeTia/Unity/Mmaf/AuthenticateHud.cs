/*
 * Runs a PIN entry screen. Digit buttons build a PIN of up to 8 characters and backspace removes
 * the last one. Confirm hides the keypad, shows the loading object and starts a coroutine that
 * sends the PIN as a query parameter and parses the JSON reply. A "return" value of "pass" loads
 * the "Start" scene. Any other reply, or any exception while parsing or processing, brings the
 * keypad back and shows a message.
 */
using System;
using System.Collections;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class AuthenticateHud : MonoBehaviour
    {
	    #region Variables

	    private GameObject m_Loading;

		private GameObject m_Numbers;

	    private Text m_TxtMessage;

		private Text m_TxtPin;
		
		#endregion
		#region Methods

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

		public void OnNumberSelected(int number)
		{
			// Caps the PIN at 8 characters: with "12345678" shown, a ninth digit is dropped, but
			// the message is still cleared.
			if (m_TxtPin.text.Length < 8)
			{
				m_TxtPin.text += number.ToString();
			}
			m_TxtMessage.text = string.Empty;
		}

		public void OnBtnBackspace()
		{
			string text = m_TxtPin.text;
			if (text.Length > 0)
			{
				m_TxtPin.text = text.Substring(0, text.Length - 1);
			}
			m_TxtMessage.text = string.Empty;
		}

		public void OnBtnConfirm()
		{
			m_Numbers.SetActive(false);
			m_Loading.SetActive(true);

			// The PIN string is passed in before the field is cleared below, so clearing the
			// display does not affect the request.
			StartCoroutine(DoRequest(m_TxtPin.text));

			m_TxtMessage.text = string.Empty;
			m_TxtPin.text = string.Empty;
		}

		private IEnumerator DoRequest(string pin)
		{
			// Uri.EscapeDataString percent-encodes the PIN so any characters in it stay inside the
			// single query value.
			WWW request = new WWW("https://auth.pin-service.example/pin.php" + "?pin=" + Uri.EscapeDataString(pin));
			yield return request;

			// Little cool down period to look cool .. 
			yield return new WaitForSeconds(0.5f);

			// C# forbids a yield inside a try that has a catch, so both waits come first. Every
			// exception from parsing, reading keys or loading the scene falls through to the
			// generic failure message.
			try
			{
				ProcessResult(request.text.ParseJson());
			}
			catch (Exception)
			{
				SecurityFail("Failed: Unknown error");
			}
		}

		private void ProcessResult(JsonObject json)
		{
			// Only an existing "return" key equal to "pass" succeeds; every other reply is shown
			// using its "reason" text.
			if (json.Contains("return") && json["return"].String == "pass")
			{
				SecurityPass();
			}
			else
			{
				SecurityFail(json["reason"].String);
			}
		}

		private void SecurityPass()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("Start");
		}

		/// <summary>
		/// Undoes the keypad and loading swap made in OnBtnConfirm so the user can enter a new PIN.
		/// </summary>
		private void SecurityFail(string message)
		{
			m_Numbers.SetActive(true);
			m_Loading.SetActive(false);
			
			m_TxtMessage.text = message;
		}

		#endregion
	}
}
