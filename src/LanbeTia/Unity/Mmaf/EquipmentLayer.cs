/*
 * Names equipment layers with explicit values, from None at 0 to Feet at 22.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum - EquipmentLayers
    public enum EquipmentLayer
    {
        None = 0,
        Hat = 1,
        Hair = 2,
        Face = 3,
        Eyes = 4,
        Beard = 5,
        FaceAccessory = 6,
        TorsoInner = 7,
        TorsoMedium = 8,
        TorsoOuter = 9,
        Hands = 10,
        LegInner = 11,
        LegOuter = 12,
        /// <summary>
        /// Knee and ankle each get a separate Supports layer and Armour layer, numbered 13 to 16.
        /// </summary>
        KneeSupports = 13,
        KneeArmour = 14,
        AnkleSupports = 15,
        AnkleArmour = 16,
        /// <summary>
        /// Tattoos have a body layer and a face layer at 17 and 18, separate from Face at 3.
        /// </summary>
        BodyTattoo = 17,
        FaceTattoo = 18,
        MouthGuard = 19,
        Glasses = 20,
        ArmAccessory = 21,
        Feet = 22
    }
    #endregion

}
