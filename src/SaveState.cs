/*
 * Eighteen save categories with implicit values 0 to 17, User being the default.
 */
using LanbeTia.Unity.Mmaf;

public enum SaveState
{
	User,
	Energy,
	Soft,
	Inventory,
	State,
	Achievement,
	Sponsor,
	League,
	Leaderboard,
	Skill,
	Training,
	Deck,
	Customise,
	Nickname,
	History,
	Team,
	Messages,
	Area
}
