/*
 * Lists AI opponent styles, each pinned to an explicit integer from 0 to 12 with no gaps.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum AiType
    {
        /// <summary>
        /// For the first five members, difficulty falls as the number rises: Hardest is 0 and
        /// Easiest is 4.
        /// </summary>
        Hardest   = 0,
        Hard      = 1,
        Medium    = 2,
        Easy      = 3,
        Easiest   = 4,
        Rand      = 5,
        Agressive = 6,
        Fixed     = 7,

        /* THOUGHTFUL */
        Thoughtful       = 8,
        EasyThoughtful   = 9,
        MediumThoughtful = 10,
        HardThoughtful   = 11,
        Calculating      = 12,
    }

    #endregion

}
