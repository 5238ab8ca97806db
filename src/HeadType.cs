/// <summary>
/// A head type data entry with nothing beyond what GameData provides.
/// </summary>
[System.Serializable]
public class HeadType : GameData
{
}
