/*
 * Names each equipment item with explicit values from None at 0 to Shoes at 89, with no gaps.
 * Because the values are explicit, an item keeps its number wherever its line sits. Related items
 * mostly sit in consecutive runs, but some related items appear again further down the list.
 */
namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum EquipmentType
    {
        None                 = 0,
        GlovesFingerless     = 1,
        /// <summary>
        /// Values 2 to 7 are the leg garments, from the shorts through Leggings to GiPants.
        /// </summary>
        TudoShorts           = 2,
        BoardShorts          = 3,
        KickboxingPants      = 4,
        ThaiShorts           = 5,
        Leggings             = 6,
        GiPants              = 7,
        GiTopSleeved         = 8,
        GiTopSleeveless      = 9,
        /// <summary>
        /// Values 10 to 18 are torso garments, with sleeved and sleeveless variants as separate
        /// values.
        /// </summary>
        Vest                 = 10,
        RashGuardShort       = 11,
        RashGuardLong        = 12,
        TeeShirt             = 13,
        HoodieSleeved        = 14,
        HoodieSleeveless     = 15,
        SweatshirtSleeved    = 16,
        SweatshirtSleeveless = 17,
        TracksuitTop         = 18,
        /// <summary>
        /// Some names also appear in EquipmentLayer with different values, such as KneeSupports (19
        /// here, 13 there) and Glasses (67 here, 20 there). Casting between the two enums therefore
        /// doesn't map item to layer.
        /// </summary>
        KneeSupports         = 19,
        AnkleSupports        = 20,
        ShinArmour1          = 21,
        ShinArmour2          = 22,
        ShinArmour3          = 23,
        ShinArmour4          = 24,
        O2Trainer            = 25,
        BaseballHat          = 26,
        Beanie               = 27,
        HeadGear             = 28,
        ElevationMask        = 29,
        /// <summary>
        /// Values 30 to 39 are hair styles, and the names AfroBunches to SmallMohawk at 77 to 80
        /// continue that set.
        /// </summary>
        Mullet               = 30,
        Afro                 = 31,
        Bushy                = 32,
        Shaved               = 33,
        CornRows             = 34,
        Spiky                = 35,
        Monk                 = 36,
        Pony                 = 37,
        SideParting          = 38,
        Short                = 39,
        /// <summary>
        /// Values 40 to 57 are a run of facial-hair names such as CloseGoatee, Chinstrap and
        /// AsianMoustache.
        /// </summary>
        BigFull              = 40,
        Bravo                = 41,
        CloseFull            = 42,
        CloseGoatee          = 43,
        FullGoatee           = 44,
        Soul                 = 45,
        AsianMoustache       = 46,
        BigFullChops         = 47,
        BigFullPI            = 48,
        BigFullWolf          = 49,
        Chinstrap            = 50,
        CloseFullChinny      = 51,
        CloseFullSides       = 52,
        CloseThinMoustache   = 53,
        SoulLong             = 54,
        Twirl                = 55,
        VikingChin           = 56,
        VikingLong           = 57,
        /// <summary>
        /// Variants come after the main blocks. GiTopSleevedRolled 58 and GiTopSleevedRipped 59
        /// match GiTopSleeved at 8, and GiPantsRipped 60 matches GiPants at 7.
        /// </summary>
        GiTopSleevedRolled   = 58,
        GiTopSleevedRipped   = 59,
        GiPantsRipped        = 60,
        ThaiWraps            = 61,
        Bandana              = 62,
        Beret                = 63,
        BlindFold            = 64,
        Daredevil            = 65,
        EyePatch             = 66,
        Glasses              = 67,
        HandWraps            = 68,
        HockeyMask           = 69,
        LegWraps             = 70,
        Necker               = 71,
        Undies               = 72,
        ArmWraps             = 73,
        ElbowWraps           = 74,
        Shades               = 75,
        Goggles              = 76,
        AfroBunches          = 77,
        BandanaHair          = 78,
        BigMohawk            = 79,
        SmallMohawk          = 80,
        Guile                = 81,
        BruceLee             = 82,
        Marine               = 83,
        TopKnot              = 84,
        ShirtShort           = 85,
        KungFuPants          = 86,
        Monacle              = 87,
        TopHat               = 88,
        Shoes                = 89
    }

    #endregion
}
