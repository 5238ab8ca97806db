public enum AccountState
{
	None,
	Guest,
	Active
}

#if TWINS // from another version; the LanbeTia.Unity.Mmaf copy is built
public enum AiType
{
	Hardest,
	Hard,
	Medium,
	Easy,
	Easiest,
	Rand,
	Agressive,
	Fixed,
	Thoughtful,
	EasyThoughtful,
	MediumThoughtful,
	HardThoughtful
}

public enum AnimatorType
{
    None,
    Coach,
    Combat,
    Announcer,
    RingGirl,
    Referee,
    ScreenIdle,
    ShopIdle,
    MuayThaiTapToFill,
    MuayThaiGolfBar,
    KickboxingTapToFill,
    KickboxingSwingBarPlayer,
    KickboxingSwingBarOpponent,
    BoxingTapToFill,
    BoxingMatchColours,
    WrestlingGolfBarPlayer,
    WrestlingGolfBarOpponent,
    WrestlingDotToDotPlayer,
    WrestlingDotToDotOpponent,
    JuJitsuDotToDotPlayer,
    JuJitsuDotToDotOpponent,
    JuJitsuMatchColoursPlayer,
    JuJitsuMatchColoursOpponent,
    CommentatorTJ,
    CommentatorJavier,
    Rewards,
    TaleofTapes,
    FighterCreationIdle,
    AchievementIdle,
    FighterPresetIdle,
    Cameraman,
    Pleb,
    GroundPleb,
    EquipmentReward
}
#endif

public enum Announcer
{
	None,
	Bruce,
	Joe
}

public enum Area
{
	None,
	QuickFight,
	Sponsorships,
	Leaderboard,
	Strategy,
}

#if TWINS // from another version; the LanbeTia.Unity.Mmaf copy is built
/// <summary>
/// Here None comes last, so its underlying value is 3, unlike the other enums where it is 0.
/// </summary>
public enum ArenaType 
{
	Small,
	Medium,
	Large,
	None
}
#endif


public enum BodyPart
{
	None,
	Head,
	Torso,
	Leg
}

public enum BoostType
{
	None,
	Exp
}

#if TWINS // from another version; the LanbeTia.Unity.Mmaf copy is built
public enum Brand
{
	None,
	MmaFederation,
	Americana,
	BadBoy,
	BattleBalm,
	BonyAcai,
	Cellucor,
	ClinchGear,
	EightLimbz,
	FightChix,
	Fuji,
	Hayabusa,
	Jaco,
	Kaobon,
	KoClothing,
	Legacy,
	Pancrase,
	Revgear,
	SafeJawz,
	Scramble,
    AmericanTopTeam,
    BasRutten,
    GrapplersQuest,
    LondonShootFighters,
    StraightBlastGym,
	Tristar,
	Samurai
}
#endif

/// <summary>
/// Flags, so single gestures combine by bitwise OR; there is no zero value.
/// </summary>
public enum ButtonMask
{
	Tap = 1 << 0,
	Drag = 1 << 1,
	LongPress = 1 << 2,
	TapAndDrag = Tap | Drag,
    TapAndLongPress = Tap | LongPress,
    TapDragAndLongPress = Tap | Drag | LongPress
}


public enum ButtonSfx
{
	None,
	Primary,
	Secondary,
	Fight
}

public enum CagePosition
{
	None,
	Standing,
	FullGuardTop,
	HalfGuardTop,
	SideMountTop,
	FullMountTop,
	BackMountTop,
	FullGuardBottom,
	HalfGuardBottom,
	SideMountBottom,
	FullMountBottom,
	BackMountBottom,
	DropDown,
	Takedown,
	Ground,
	Modifier1,
	Modifier2,
	Modifier3,
	Modifier4,
	Modifier5,
	Modifier6,
	ModifierF
}

public enum CardFx
{
	PerkEffectShort,
	PerkEffectLong,
	PerkSelection,
	PerkWeakness,
	StandardSelection,
	StandardWeakness
}


public enum Category
{
	None,
	Offence,
	Defence
}

#if TWINS // from another version; the LanbeTia.Unity.Mmaf copy is built
public enum ChallengeState
{
	None,
	Waiting,
	Choosing,
	Request,
	Accept,
	Reject,
	Cancelled,
	Quit,
	Requesting,
	Accepted,
	Rejected,
	Joining,
	Join
}
#endif
