// Stand-in for the Supersonic ads agent (Supersonic.Agent): no ad is ever available. Rewarded
// video starts and reports no video; the offer wall fails to start (and to show) for want of
// offers.
using UnityEngine;

public class Supersonic
{
    private const int NoAdsToShow = 509;

    private static readonly Supersonic s_Agent = new Supersonic();

    public static Supersonic Agent
    {
        get { return s_Agent; }
    }

    public void initRewardedVideo(string appKey, string userId)
    {
        SupersonicEvents.RewardedVideoInitSuccess();
        SupersonicEvents.VideoAvailabilityChanged(false);
    }

    public bool isRewardedVideoAvailable()
    {
        return false;
    }

    public void showRewardedVideo(string placementName)
    {
        Debug.LogWarning("No rewarded video to show for " + placementName);
    }

    public void initOfferwall(string appKey, string userId)
    {
        SupersonicEvents.OfferwallInitFail(new SupersonicError(NoAdsToShow, "No offers available"));
    }

    public void showOfferwall()
    {
        SupersonicEvents.OfferwallShowFail(new SupersonicError(NoAdsToShow, "No offers available"));
    }
}
