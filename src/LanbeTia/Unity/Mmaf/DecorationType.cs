/*
 * Scene decoration kinds with explicit values from 0 to 12 and no gaps.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum DecorationType
    {
        BlimpFist        = 0,
        ThumpSign        = 1,
        CloudCity        = 2,
        /// <summary>
        /// CloudAirport1 to CloudAirport3 take the consecutive values 3, 4 and 5, so numbered
        /// variants of one decoration sit side by side.
        /// </summary>
        CloudAirport1    = 3,
        CloudAirport2    = 4,
        CloudAirport3    = 5,
        BlimpAirportFist = 6,
        BlimpAirportBeach= 7,
        RunwayFist       = 8,
        RunwayBeach      = 9,
        MmaFmSign        = 10,
        Helipad          = 11,
        Plane            = 12
    }

    #endregion
}
