using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The Obb expansion file resource progress event.
    /// </summary>
    public delegate void ObbProgressHandler(ObbStatus status, float progress, WWW www);

    /// <summary>
    /// Obb file loading progressive type status'. Android OS only.
    /// </summary>
    public enum ObbStatus
    {
        /// <summary>
        /// StorageUnavailable (0) is the default. DownloadFailed (3) and LoadingFailed (5) sit
        /// mid-sequence, and Complete is 6.
        /// </summary>
        StorageUnavailable,
        CheckingObb,
        DownloadingObb,
        DownloadFailed,
        LoadingObb,
        LoadingFailed,
        Complete
    }
}
