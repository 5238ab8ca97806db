/// <summary>
/// Equipment kinds in one flat enum, with None at zero as the default. Values are implicit and
/// consecutive, so each member's number depends on declaration order: the grouping comments do not
/// reset numbering, and inserting a member anywhere shifts every later value. Some names, such as
/// Glasses, KneeSupports and AnkleSupports, also appear in EquipmentLayer, but the two enums number
/// them independently, so casting between them by integer does not match names.
/// </summary>
public enum EquipmentType
{
	None,

    GlovesFingerless,
	TudoShorts, BoardShorts, KickboxingPants, ThaiShorts, Leggings, GiPants, 
    GiTopSleeved, GiTopSleeveless, Vest, RashGuardShort, RashGuardLong, TeeShirt,
    HoodieSleeved, HoodieSleeveless, SweatshirtSleeved, SweatshirtSleeveless, TracksuitTop,
	KneeSupports, AnkleSupports,
	ShinArmour1, ShinArmour2, ShinArmour3, ShinArmour4,

    // Combat specific
    O2Trainer, BaseballHat, Beanie, HeadGear, ElevationMask,

    // Hair
    Mullet, Afro, Bushy, Shaved, CornRows, Spiky, Monk, Pony, SideParting, Short,

    // Beard
    BigFull, Bravo, CloseFull, CloseGoatee, FullGoatee, Soul, AsianMoustache,

    // Full version
    BigFullChops, BigFullPI, BigFullWolf, Chinstrap, CloseFullChinny,
    CloseFullSides, CloseThinMoustache, SoulLong, Twirl, VikingChin, VikingLong,

    GiRolled, GiRipped,
    ThaiWraps, Bandana, Beret, BlindFold, Daredevil, EyePatch, Glasses,
    HandWraps, HockeyMask, LegWraps, Necker, Undies, ArmWraps, ElbowWraps,

    Shades, Goggles,
    AfroBunches, BandanaHair, BigMohawk, SmallMohawk, Guile, BruceLee, Marine, TopKnot
}
