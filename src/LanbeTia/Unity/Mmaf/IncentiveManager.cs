/*
 * Runs the reward flows for watching video ads and visiting the offerwall, then reports the
 * results to analytics and dialogs. OnFreeCurrency sends hard currency through Offerwall, and soft
 * currency or energy through VideoAds. OnDoubleCurrency uses VideoAds without the per-user watch
 * limit. Offerwall shows a warning narrative, then a loading dialog, and only then the offerwall.
 * It keeps that loading dialog in the static m_Loading so the finish handlers can close it. The
 * finish handlers receive a null reward when nothing was earned.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTia.Unity;
    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;

    public static class IncentiveManager
    {
        /// <summary>
        /// Set only by ShowLoadingDialog, which only the offerwall path calls, so every close call
        /// checks it for null first.
        /// </summary>
        private static Dialog m_Loading;

        /// <summary>
        /// Not assigned in this class; its value is only passed along with the energy-video
        /// analytics event.
        /// </summary>
        public static bool UsedEnergyPopout = false;

        /// <summary>
        /// Passes false for updateVideoCount, so the video still shows when CanWatchVideoAds is
        /// false and the watch is not counted; the callback gets true only when a reward came back.
        /// </summary>
        public static void OnDoubleCurrency(CurrencyType type, Action<bool> callback)
        {
            VideoAds(type, r => OnCurrencyDoubled(r, callback), false);
        }

        public static void OnFreeCurrency(CurrencyType type, Action onUpdateHud)
        {
            // Currency types other than Hard, Soft and Energy fall through both branches, and
            // nothing is shown.
            if (type == CurrencyType.Hard)
            {
                Offerwall(type, r =>
                                {
                                    OnFreeCurrencyFinished(r, onUpdateHud, false);
                                    // Analytics is skipped when the offerwall returns no reward.
                                    if (r != null)
                                    {
                                        Singleton<MMAFAnalytics>.Instance.OfferwallCompelted(r.GetInt());
                                    }
                                });
            }
            else if (type == CurrencyType.Soft || type == CurrencyType.Energy)
            {
                VideoAds(type, r => OnFreeCurrencyFinished(r, onUpdateHud, true), true);
            }
        }

        private static void Offerwall(CurrencyType type, OfferWallCallback callback)
        {
            if (DependantSingleton<OfferWall>.Instance.Enabled)
            {
                // Input stays off until the narrative's own callback turns it back on; the loading
                // dialog and the offerwall follow only after the narrative closes.
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                NarrativeDialog dialog = CanvasSingleton<Dialogger>.Instance.Narrative();
                dialog.InitialiseCoach("offers-warning", () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true), true);
                dialog.Closed += () => ShowLoadingDialog(() => {
                    DependantSingleton<OfferWall>.Instance.Show(callback);
                });
            }
            else
            {
                Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                dialog.SetText("offers-unavailable");
            }
        }

        private static void VideoAds(CurrencyType type, VideoCallback callback, bool updateVideoCount)
        {
            var videos = DependantSingleton<VideoAds>.Instance;
            if (videos.Enabled && videos.HasVideoAvailable() == true)
            {
                if (GameState.User.CanWatchVideoAds() || updateVideoCount == false)
                {
                    // The placement name is built from the enum, so CurrencyType.Soft becomes
                    // "CurrencySoft"; each type routed here is expected to match a Placement value
                    // of that name.
                    string key = "Currency" + type;
                    VideoAds.Placement placement = key.ParseEnum<VideoAds.Placement>();
                    videos.Show(placement, callback);
                }
                else
                {
                    Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                    dialog.SetText("videos-limit");
                }
            }
            else
            {
                Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                dialog.SetText("videos-unavailable");
            }
        }

        private static void OnFreeCurrencyFinished(Reward reward, Action onUpdateHud, bool updateVideoCount)
        {
            if (reward != null)
            {
                // Only free-currency videos count towards the watch limit; offerwall rewards pass
                // false here.
                if (updateVideoCount)
                {
                    GameState.User.IncreaseVideosWatched();
                }
                RewardDialog dialog = CanvasSingleton<Dialogger>.Instance.Reward();
                dialog.Closing += onUpdateHud;
                dialog.Initialise(reward);
                if (reward.Type == RewardType.Energy)
                {
                    Singleton<MMAFAnalytics>.Instance.EnergyVideo(UsedEnergyPopout, reward.GetInt());
                }
                else if (reward.Type == RewardType.Soft)
                {
                    Singleton<MMAFAnalytics>.Instance.FreeCoinsVideo(reward.GetInt());
                }
                // A reward closes the loading dialog here; with no reward, HideLoadingDialog also
                // turns the HUD back on.
                if (m_Loading != null)
                {
                    m_Loading.Close();
                }
            }
            else
            {
                HideLoadingDialog();
            }
        }

        private static void OnCurrencyDoubled(Reward reward, Action<bool> callback)
        {
            if (reward != null)
            {
                Singleton<MMAFAnalytics>.Instance.DoubledCoinsVideo(reward.GetInt());
            }
            // Runs before the loading dialog is closed, passing true only when a reward was
            // returned.
            callback.AttemptInvoke(reward != null);
            if (m_Loading != null)
            {
                m_Loading.Close();
            }
        }

        private static void ShowLoadingDialog(Action callback)
        {
            // The loading dialog is read from ActiveDialog inside the Loading callback, so it is
            // captured once shown. The caller's action, here opening the offerwall, runs only
            // after that, which lets the result handlers close the dialog.
            CanvasSingleton<Dialogger>.Instance.Loading(true, () =>
            {
                MonoSingleton<SceneController>.Instance.ToggleHud(false);
                m_Loading = CanvasSingleton<Dialogger>.Instance.ActiveDialog;
                callback.AttemptInvoke();
            });
        }

        private static void HideLoadingDialog()
        {
            MonoSingleton<SceneController>.Instance.ToggleHud(true);
            if (m_Loading != null)
            {
                m_Loading.Close();
            }
        }
    }
}
