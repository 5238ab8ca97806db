/*
 * Builds tab data as id and name pairs. Named looks the display name up under
 * "tab-{nameKey}-{id}", so Shop("weapons") localises "tab-shop-weapons". Discipline uses the
 * lower-case enum name as the id, and Standard gives an id with no name.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public static class TabFactory
{
    public static GameData Discipline(Discipline discipline)
    {
        return Prenamed(discipline.ToString().ToLower(), discipline.ToShortLocalisedString());
    }

    public static GameData Achievements(string id)
    {
        return Named(id, "achievements");
    }

    public static GameData Leaderboard(string id)
    {
        return Named(id, "leaderboard");
    }

    public static GameData Shop(string id)
    {
        return Named(id, "shop");
    }

    public static GameData Named(string id, string nameKey)
    {
        var key = string.Format("tab-{0}-{1}", nameKey, id);

        return Prenamed(id, Singleton<Localiser>.Instance.Localise(key));
    }

    public static GameData Prenamed(string id, string name)
    {
        return new GameData(id, name);
    }

    public static GameData Standard(string id)
    {
        return new GameData(id);
    }
}
