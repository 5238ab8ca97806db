/*
 * Static entry points to device services: identifiers, support SDK setup, crash-report user
 * tagging, URLs, email, sharing and the app review prompt. CheckForReview decides once per win
 * whether to ask, then chains two dialogs: declining the enjoyment question leads to a feedback
 * offer that opens a support conversation.
 */
using System;
using System.Collections.Generic;
using Prime31;
using Helpshift;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

public static class Device
{
    /// <summary>
    /// The id the server knows this device by: a guest's user id, and the name a device login
    /// goes under.
    /// </summary>
    public static string DeviceId
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    public static string UnityId
    {
        // Returns the same value as DeviceId.
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    /// <summary>
    /// Sets up the device's services at start: the support SDK is installed before anything logs
    /// in to it.
    /// </summary>
    public static void Initialise()
    {
        Singleton<HelpshiftHandler>.Instance.Install();
    }

    /// <summary>
    /// Once a login is settled, crash reports name the user.
    /// </summary>
    public static void OnUserCreated()
    {
        BugsnagWrapper.SetUserId(GameState.User.Id);
    }

    public static void ShowWebpage(string url, System.Action callback)
    {
        Application.OpenURL(url);
        // The callback runs right after the URL is handed off, not when the page is closed.
        callback.AttemptInvoke();
    }

    public static void SendEmail(string subject, string body)
    {
        // No recipient is set; subject and body are percent-escaped so spaces and ampersands
        // survive, for example "Hi & bye" becomes "Hi%20%26%20bye".
        Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
    }

    public static void ShowShareSheet(string imagePath)
    {
        EtceteraAndroid.shareImageWithNativeShareIntent(imagePath, "Choose an app to share via");
    }

    /// <summary>
    /// Shown is told whether the review prompt came up.
    /// </summary>
    public static void CheckForReview(System.Action<bool> shown)
    {
        // All five conditions are evaluated before JustWon is reset below. A user with three play
        // sessions fails the third check and shown receives false.
        var conds = new List<bool>()
        {
            !GameState.User.FirstTime.HasLeftReview,
            GameState.User.Tutorial.Complete,
            GameState.User.FirstTime.PlaySessions >= 4,
            GameState.Fighter.State.Wins >= 1,
            Singleton<CombatInfo>.Instance.JustWon
        };

        // Cleared whatever the outcome, so only the check made right after a win can pass.
        Singleton<CombatInfo>.Instance.JustWon = false;

        if (conds.Contains(false))
        {
            shown.AttemptInvoke(false);
            return;
        }

        Singleton<MMAFAnalytics>.Instance.RateApp();
        // Marks the review as left, which fails the first condition on every later check.
        GameState.User.FirstTime.FinishLeftReview();
        CheckForEnjoying(CheckForFeedback);
        // shown receives true as soon as the dialog opens, before the user answers it.
        shown.AttemptInvoke(true);
    }
    
    private static void CheckForEnjoying(System.Action onDecline)
    {
        var dialog = Dialogger.Instance.RateApp();
        dialog.SetText("review-enjoying");
        dialog.BtnSecondary += () =>
        {
            dialog.Close();
            onDecline.AttemptInvoke();
        };
        dialog.BtnPrimary += () =>
        {
            dialog.Close();
            // Accepting opens the support SDK's rate prompt for the game's store page.
            HelpshiftSdk.getInstance().showAlertToRateAppWithURL("market://details?id=com.example.fightgame");
        };
    }

   
    private static void CheckForFeedback()
    {
        var dialog = Dialogger.Instance.RateApp();
        dialog.SetText("review-feedback");
        dialog.BtnPrimary += () =>
        {
            dialog.Close();
            HelpshiftSdk.getInstance().showConversation();
        };
    }
}
