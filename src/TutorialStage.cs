/// <summary>
/// Thirteen stages numbered 0 to 12 from Intro to Complete, so integer comparison follows
/// declaration order.
/// </summary>
public enum TutorialStage
{
	Intro,
	Customise,
	MapIntro,
	FightOne, MapOne,
    FightTwo,
    Discipline,
	MapTwo, FightThree, MapThree,
	Team,
	Welcome,
	Complete
}
