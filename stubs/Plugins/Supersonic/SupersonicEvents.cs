// Stand-in for Supersonic's event receiver (SupersonicEvents, the component the game puts on its
// own object): the answers of Supersonic.Agent arrive here, on the game's thread, a frame after
// the call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SupersonicEvents : MonoBehaviour
{
    public static event Action onRewardedVideoInitSuccessEvent;
    /// <summary>
    /// This stub raises only rewarded-video init success, availability changes and offerwall init
    /// and show failures; the SDK raises the other events here too, as ads fail, open, close,
    /// reward and credit.
    /// </summary>
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;

    public static event Action onOfferwallInitSuccessEvent;
    public static event Action<SupersonicError> onOfferwallInitFailEvent;
    public static event Action<SupersonicError> onOfferwallShowFailEvent;
    public static event Action onOfferwallOpenedEvent;
    public static event Action onOfferwallClosedEvent;
    public static event Action<SupersonicError> onGetOfferwallCreditsFailEvent;
    public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;

    internal static void RewardedVideoInitSuccess()
    {
        EngineLoop.Post(() => onRewardedVideoInitSuccessEvent?.Invoke());
    }

    internal static void VideoAvailabilityChanged(bool available)
    {
        EngineLoop.Post(() => onVideoAvailabilityChangedEvent?.Invoke(available));
    }

    internal static void OfferwallInitFail(SupersonicError error)
    {
        EngineLoop.Post(() => onOfferwallInitFailEvent?.Invoke(error));
    }

    internal static void OfferwallShowFail(SupersonicError error)
    {
        EngineLoop.Post(() => onOfferwallShowFailEvent?.Invoke(error));
    }
}
