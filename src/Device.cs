using System;
using System.Collections.Generic;
using Prime31;
using Helpshift;

public class Device : Singleton<Device>
{
    public Device() { }

    public void ShowShareSheet(string imagePath)
    {
        EtceteraAndroid.shareImageWithNativeShareIntent(imagePath, "Choose an app to share via");
    }

    public void CheckForReview()
    {
        var conds = new List<bool>()
        {
            !GameState.User.FirstTime.HasLeftReview,
            GameState.User.Tutorial.Complete,
            GameState.User.FirstTime.PlaySessions >= 4,
            GameState.Fighter.State.Wins >= 1,
            Singleton<CombatInfo>.Instance.JustWon
        };

        Singleton<CombatInfo>.Instance.JustWon = false;

        if (conds.Contains(false))
            return;

        Singleton<MMAFAnalytics>.Instance.RateApp();
        GameState.User.FirstTime.FinishLeftReview();
        CheckForEnjoying(CheckForFeedback);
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
