/// <summary>
/// Minimal contract exposing only a string Id; ITile extends it.
/// </summary>
public interface IGameData
{
	string Id { get; }
}
