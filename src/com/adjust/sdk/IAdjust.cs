/*
 * Declares the interface for a platform-specific Adjust SDK bridge, plus its environment and
 * log-level enums.
 */
using System;

namespace com.adjust.sdk
{
    public interface IAdjust
    {
        bool isEnabled();
        void onPause();
        void onResume();
        void setEnabled(bool enabled);
        void setOfflineMode(bool enabled);
        void start(AdjustConfig adjustConfig);
        void trackEvent(AdjustEvent adjustEvent);
        void setDeviceToken(string deviceToken);
        string getIdfa();
        void setReferrer(string referrer);
        void getGoogleAdId(Action<string> onDeviceIdsRead);
    }

    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }

    public enum AdjustLogLevel
    {
        /// <summary>
        /// Verbose starts at 1, so Debug through Assert are 2 to 6 and no named member has the
        /// value 0 that default(AdjustLogLevel) yields.
        /// </summary>
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert
    }
}
