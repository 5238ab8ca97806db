/*
 * Shows the login choice, with only the Google button visible after Initialise. The editor button
 * logs in with the device identifier. The Google button authenticates through Social.localUser,
 * moves the result onto the game thread, and passes the account's email and id to OnAttemptLogin.
 * Each path hands OnAttemptLogin a delegate that shows Kimura.Message and restores the button.
 */
using GooglePlayGames.OurUtils;
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

using LocalUser = GooglePlayGames.PlayGamesLocalUser;


public class LoginStatePanel : MonoBehaviour
{
    private RectButton m_BtnEditor;
    private RectButton m_BtnGoogle;
    private RectButton m_BtnIOS;
    private Text m_TxtFail;

    /// <summary>
    /// Receives two credential strings and a delegate; the delegates passed here display a failed
    /// attempt.
    /// </summary>
    public System.Action<string, string, System.Action> OnAttemptLogin = (arg1, arg2, arg3) => { };

    private void Awake()
    {
        m_BtnEditor = transform.FindComponent<RectButton>("BtnEditor");

        m_BtnGoogle = transform.FindComponent<RectButton>("BtnGoogle");
        m_BtnIOS = transform.FindComponent<RectButton>("BtnIOS");

        m_TxtFail = transform.FindComponent<Text>("Txt");
    }

    public void Initialise()
    {
        m_TxtFail.SetActive(false);

        ToggleActive(true);

        m_BtnEditor.SetActive(false);

        m_BtnGoogle.SetActive(true);

        m_BtnIOS.SetActive(false);
    }

    public void OnBtnEditor(Interaction eventData)
    {
        m_TxtFail.SetActive(false);

        ToggleActive(false);

        // The device identifier is used as both credentials.
        OnAttemptLogin.Invoke(SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceUniqueIdentifier,
            delegate
            {
                // The component may be destroyed before the attempt reports back; Unity's null
                // check catches that.
                if (this != null)
                {
                    ToggleActive(false);
                    m_TxtFail.SetActive(true);
                    m_TxtFail.text = Kimura.Message;

                    // The two-second wait is only started while the object is active in the
                    // hierarchy; otherwise the panel resets at once.
                    if (gameObject.activeInHierarchy)
                    {
                        this.WaitFor(2f, Initialise);
                    }
                    else
                    {
                        Initialise();
                    }

                }

            });


    }

    public void OnBtnGoogle(Interaction eventData)
    {
        m_TxtFail.SetActive(false);

        ToggleActive(false);

        Social.localUser.Authenticate(HandleUserAuthentication);
    }

    public void OnBtnIOS(Interaction eventData)
    {

        Social.localUser.Authenticate((bool success) => {

            Debug.Log(success);

        });


        m_TxtFail.SetActive(false);

        ToggleActive(false);

    }

    private void HandleUserAuthentication(bool success)
    {
        // The authentication result is posted to the game thread before any UI objects are
        // touched.
        PlayGamesHelperObject.RunOnGameThread(() =>
        {
            if (this == null)
            {
                return;
            }

            if (success)
            {
                LoginUser();
            }
            else
            {
                ToggleActive(true);
                m_TxtFail.SetActive(true);
                m_TxtFail.text = "Unable to Sign in. Please try again.";
            }
        });
    }

    private void LoginUser()
    {
        if (this == null)
        {
            return;
        }

        // The cast assumes the active social platform is Google Play Games.
        LocalUser user = (LocalUser)Social.localUser;

        Debug.Log("User OnBtnGoogle = " + user);



        if (user != null)
        {
            OnAttemptLogin.Invoke(user.Email, user.id,
                             delegate
                             {
                                 ToggleActive(true);
                                 m_TxtFail.SetActive(true);
                                 m_TxtFail.text = Kimura.Message;
                             });

        }
        else{
            ToggleActive(true);
            m_TxtFail.SetActive(true);
            m_TxtFail.text = "User was null, please try again.";
        }

    }


    /// <summary>
    /// Only the Google button is toggled; the other buttons are shown or hidden in Initialise.
    /// </summary>
    private void ToggleActive(bool state)
    {
        m_BtnGoogle.Toggle(state);
        
    }


}
