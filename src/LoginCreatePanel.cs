/*
 * Runs account creation and merging for the login flow and reports progress and errors in two text
 * fields. Create and Merge turn input off and send the request to Kimura. On success they log in
 * with the signed-in Play Games user through OnAttemptLogin. Every failure shows Kimura.Message
 * and, after a delay, calls OnFail, which the owning dialog uses to step back a panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using LanbeTia.Unity.Mmaf;



public class LoginCreatePanel: MonoBehaviour
{
    /// <summary>
    /// Takes an email, a password and a failure callback. It starts as a no-op so the panel runs
    /// before an owner wires it.
    /// </summary>
    public System.Action<string, string, System.Action> OnAttemptLogin = (arg1, arg2, arg3) => { };
	public System.Action OnFail = () => { };
	public System.Action OnCreateConflict = () => { };
	
    private Text m_TxtInfo;
    private Text m_TxtFail;
	
    private void Awake()
    {
        m_TxtInfo = transform.FindComponent<Text>("TxtInfo");
        m_TxtFail = transform.FindComponent<Text>("TxtFail");

        SetText(string.Empty);
        SetError(string.Empty);
    }
    
	public void Create(string username, string question, string answer, string email, string password)
	{
		// Input stays off until one of the two callbacks below turns it back on.
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
		
		SetError(string.Empty);
		
		MonoSingleton<Kimura>.Instance.CreateAccount(username, email, password.HashToMD5(), question, answer, () =>
		{
			// A destroyed panel compares equal to null in Unity, so replies that arrive after it
			// is gone are dropped.
			if (this != null)
			{
				MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
				Login();
			}
		},
		() =>
		{
			if (this != null)
			{
				MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
				SetError(Kimura.Message);
				this.WaitFor(3.0f, OnFail);
			}
		});
		
		// Shows whatever Kimura.Message holds once the request has been started.
		SetText(Kimura.Message);
    }

	public void Merge(string userId, string password, string answer)
	{
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
		
		SetError(string.Empty);
		
		MonoSingleton<Kimura>.Instance.MergeAccount(userId, password.HashToMD5(), answer, () =>
		{
			if (this != null)
			{
				MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
				Login();
			}
		},
		() =>
		{
			if (this != null)
			{
				MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
				SetError(Kimura.Message);
				this.WaitFor(3.0f, OnFail);
			}
		});
		
		SetText(Kimura.Message);
    }
	
    public void SetText(string text)
    {
        m_TxtInfo.text = text;
    }

    public void SetError(string error)
    {
        m_TxtFail.text = error;
    }

    public void Login()
    {
        // Social.localUser is read on the game thread.
        PlayGamesHelperObject.RunOnGameThread(() =>
        {
            if (this != null)
            {
                PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
                Debug.Log ("User OnLoginCreatePanel = " + user);
                if (user != null)
                {
					// The Play Games id serves as the password; LoginDialog.Login hashes it before
					// sending.
					Attempt(user.Email, user.id);
				}
				else
				{
                    SetError("User does not exist, please try again.");
					this.WaitFor(3.0f, OnFail);
				}
			}
		});
    }

    private void Attempt(string email, string password)
    {		
        OnAttemptLogin(email, password, () =>
        {
            if (this != null)
            {
                SetText(string.Empty);
                SetError(Kimura.Message);
                this.WaitFor(2.0f, OnFail);
            }
        });

        SetText(Kimura.Message);
    }
}
