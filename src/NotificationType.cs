/// <summary>
/// Serializable enum of two kinds, Energy at zero and Conditioning at one.
/// </summary>
[System.Serializable]
public enum NotificationType
{
	Energy,
	Conditioning
}
