/*
 * Declares enums for UI sound effects, visibility, availability and fight outcomes, plus delegates
 * for reward and equippable-variant callbacks.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    public enum UISfx
    {
        None,
        Xp,
        XpEnd,
        Level,
        Ticker,
        Swoosh,
        Pickup,
        Drop,
        Counter
    }

    public enum VisibilityStatus
    {
        Online,
        Offline
    }
    
    public enum UserAvailability
    {
        None,
        Offline,
        Busy,
        Online
    }

    public enum WinType
    {
        None,
        KO,
        TKO,
        TapOut,
        NoContest,
        Points,
        Submission,
        Any
    }
    
    public delegate void VideoCallback(Reward reward);
    public delegate void VariantHandler(EquippableVariant v);
    /// <summary>
    /// Carries an Action alongside the variant, so the handler can signal completion.
    /// </summary>
    public delegate void VariantCallbackHandler(EquippableVariant v, Action callback);
}
