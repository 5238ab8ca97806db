/*
 * Drives sign-in as a state machine over four child panels: login, username, security question,
 * and a shared create/progress panel. SetState shows exactly one panel and starts the work for the
 * new state, while the panels report back through delegates wired in Awake. A login that finds no
 * account leads to the username panel, then to the question panel, then to creating a new account
 * or merging with a conflicting one. Both paths end in another login attempt. The Play Games local
 * user supplies the email and id used as credentials, read on the game thread.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using LanbeTia.Unity.Mmaf;


public class LoginDialog : Dialog
{
    /// <summary>
    /// AttemptLogin has no panel of its own; it reuses the create panel to show Kimura's message.
    /// </summary>
    private enum State
    {
        Login,
        Username,
        Question,
        Creating,
        Merge,
        AttemptLogin
    }

    public Action OnLoggedIn = () => Debug.Log("Logged In");

    /// <summary>
    /// Closing the dialog without logging in.
    /// </summary>
    public Action OnManualClose = () => { };

    LoginDialog.State m_CurrentState;
	/// <summary>
	/// Set on every SetState call, so a failed login can return to the panel that was showing
	/// before AttemptLogin.
	/// </summary>
	LoginDialog.State m_PreviousState;
	
	LoginStatePanel m_LoginState;
    UsernameStatePanel m_UsernameState;
    LoginQuestionPanel m_QuestionState;
    LoginCreatePanel m_CreateState;
	
    [SerializeField] private LocalisationData m_Localisation;

    protected override void Awake()
    {
        base.Awake();

        m_LoginState = m_Transform.FindComponent<LoginStatePanel>("Login");
        m_LoginState.OnAttemptLogin = Login;

		m_UsernameState = m_Transform.FindComponent<UsernameStatePanel>("Username");
        m_UsernameState.OnCheckedUsername = OnCheckedUsername;

        m_QuestionState = m_Transform.FindComponent<LoginQuestionPanel>("Question");
        m_QuestionState.OnBack = () => SetState(LoginDialog.State.Username, string.Empty);
        m_QuestionState.OnContinue = merge => SetState(merge ? LoginDialog.State.Merge : LoginDialog.State.Creating);

        m_CreateState = m_Transform.FindComponent<LoginCreatePanel>("Creating");
        m_CreateState.OnAttemptLogin = Login;
        // After a failed merge, the chosen question is passed back so the question panel opens
        // with it preset. After a failed create, the panel opens with an empty value.
        m_CreateState.OnFail = () => SetState(LoginDialog.State.Question, m_CurrentState == LoginDialog.State.Merge ? m_QuestionState.ChosenQuestion : string.Empty);
    }

    protected override void Start()
    {
        base.Start();

        SetState(LoginDialog.State.Login);
    }

    private void OnNotFoundSignIn()
    {
        SetState(LoginDialog.State.Username);
    }

    private void OnCheckedUsername(string question)
    {
        SetState(LoginDialog.State.Question, question);
    }

    private void OnCreate()
    {
        // These inputs are read before the hop to the game thread, so the lambda uses their values
        // from the moment Creating was entered.
        string username = m_UsernameState.Username.Trim();
        string question = m_QuestionState.ChosenQuestion;
        // The answer is hashed here, and LoginCreatePanel.Create passes it on as given. The Play
        // Games id becomes the password, which Create hashes.
        string answer = m_QuestionState.Answer.HashToMD5();
        
        PlayGamesHelperObject.RunOnGameThread(() =>
		{
			if (this != null)
			{
				PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
				Debug.Log("User OnCreate = " + user);
				// With no local user, nothing further happens and the create panel stays shown.
				if (user != null)
				{
					m_CreateState.Create(username, question, answer, user.Email, user.id);
				}
			}
		});
    }

    private void OnMerge()
    {
        string answer = m_QuestionState.Answer.HashToMD5();
		
		PlayGamesHelperObject.RunOnGameThread(() =>
        {
			if (this != null)
			{
				PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
				
				Debug.Log("User OnMerge = " + user);
				
				if (user != null)
				{
					m_CreateState.Merge(m_UsernameState.ConflictedUserId, user.id, answer);
				}
			}
		});
    }

    private void Login(string email, string password, Action fail)
    {
        // The three callbacks are: success with the downloaded user, account not found, and
        // failure.
        MonoSingleton<Kimura>.Instance.Login(email, password.HashToMD5(), user =>
        {
            if (this != null)
            {
                // The account downloaded is checked against the local one (kept, merged or
                // replaced); completing the login saves it and starts the online checks.
                MonoSingleton<Kimura>.Instance.CheckLogin(user, () => OnLoggedIn.AttemptInvoke(), () => SetState(LoginDialog.State.Login));
            }
        },
		() =>
		{
			if (this != null)
			{
				// No account matches these credentials, so the flow asks for a username to create
				// one.
				OnNotFoundSignIn();
			}

		},
		() =>
		{
			if (this != null)
			{
				// Restores the panel that was showing before AttemptLogin, for example Login after
				// the login panel's own attempt, then lets the caller show its error.
				SetState(m_PreviousState);
				
				fail.AttemptInvoke();
			}
		});

        SetState(LoginDialog.State.AttemptLogin);
    }

    private void SetState(LoginDialog.State state, string value = "")
    {
		// This is overwritten even when returning to an earlier state. For example, Login then
		// AttemptLogin then failure back to Login leaves m_PreviousState as AttemptLogin.
		m_PreviousState = m_CurrentState;
		
        m_CurrentState = state;

        switch (m_CurrentState)
        {
            case LoginDialog.State.Login:
                m_LoginState.SetActive(true);
                m_LoginState.Initialise();
                m_UsernameState.SetActive(false);
                m_QuestionState.SetActive(false);
                m_CreateState.SetActive(false);
                break;
            case LoginDialog.State.Username:
                m_LoginState.SetActive(false);
                m_UsernameState.SetActive(true);
                m_UsernameState.Initialise();
                m_QuestionState.SetActive(false);
                m_CreateState.SetActive(false);
                break;
            case LoginDialog.State.Question:
                m_LoginState.SetActive(false);
                m_UsernameState.SetActive(false);
                m_QuestionState.SetActive(true);
                // A non-empty value, such as a question id from the username check, is passed with
                // the flag true; an empty value is passed with false.
                m_QuestionState.Initialise(value, value != string.Empty);
                m_CreateState.SetActive(false);
                break;
            case LoginDialog.State.Creating:
                m_LoginState.SetActive(false);
                m_UsernameState.SetActive(false);
                m_QuestionState.SetActive(false);
                m_CreateState.SetActive(true);
                OnCreate();
                break;
            case LoginDialog.State.Merge:
                m_LoginState.SetActive(false);
                m_UsernameState.SetActive(false);
                m_QuestionState.SetActive(false);
                m_CreateState.SetActive(true);
                OnMerge();
                break;
            case LoginDialog.State.AttemptLogin:
                m_LoginState.SetActive(false);
                m_UsernameState.SetActive(false);
                m_QuestionState.SetActive(false);
                m_CreateState.SetActive(true);
                m_CreateState.SetText(Kimura.Message);
                break;
        }
    }
    
    public override void OnBtnClose(Interaction eventData)
    {
        var finish = (Action)(() =>
            {
                                          // Only a user not logged in to the network is reset to a
                                          // guest named "Guest" with an empty email.
                                          if (GameState.User != null && !GameState.User.Network.LoggedIn)
                                          {
                                              GameState.User.Network.SetState(AccountState.Guest);
                                              GameState.User.SetName("Guest", false);
                                              GameState.User.Email = string.Empty;
                                          }
                                          Close();
                                          OnManualClose.AttemptInvoke();
                                      });

        // The dialog closes only when a Play Games local user exists. It signs that user out
        // first, then runs finish.
        PlayGamesHelperObject.RunOnGameThread(() =>
        {
			if (this != null)
			{
				PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
				Debug.Log ("User Close = " + user);
				if (user != null)
				{
					PlayGamesPlatform.Instance.SignOut();
					finish.AttemptInvoke();
				}
			}
		});
    }
}
