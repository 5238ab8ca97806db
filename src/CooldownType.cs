/// <summary>
/// Six cooldown kinds with implicit values 0 to 5; League is the default.
/// </summary>
public enum CooldownType
{
	League,
	RewardZone,
	Tournament,
	Conditioning,
	Energy,
	Token
}
