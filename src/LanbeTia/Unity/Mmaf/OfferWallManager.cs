/*
 * Registers DeviceOfferWall as the single OfferWall instance when CreateInstance is called.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class OfferWallManager : DependantSingleton<OfferWall>
    {
        public static void CreateInstance()
        {
            DependantSingleton<OfferWall>.SetInstance<DeviceOfferWall>();
        }
    }
}
