/*
 * Registers DeviceVideoAds as the single VideoAds instance when CreateInstance is called.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class VideoAdManager : DependantSingleton<VideoAds>
    {
        public static void CreateInstance()
        {
            DependantSingleton<VideoAds>.SetInstance<DeviceVideoAds>();
        }
    }
}
