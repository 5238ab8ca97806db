/// <summary>
/// Serializable enum of thirteen reward kinds numbered from zero, Soft first.
/// </summary>
[System.Serializable]
public enum RewardType
{
	Soft,
	Hard,
	Nickname,
	Move,
	DisciplineRank,
	Exp,
	Trophy,
	Equipment,
	MaxEnergy,
	MaxHealth,
	MaxStamina,
	Area,
	TrainingSession
}
