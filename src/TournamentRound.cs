/*
 * One round of a tournament as a list of groups. Built from a contender count, it allocates enough
 * two-fighter groups. Built empty, its groups come from Deserialise. Round-wide operations fan out
 * to every group, and the wild card moves a fighter into a random group in the opposite half of
 * the bracket.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Bundles;
using LanbeTia.Unity.Mmaf;

public class TournamentRound : ISerialisable, IDeserialisable
{
    //============================================================
    //  Properties
    //============================================================
    public List<TournamentGroup> Groups { get; private set; }
    //============================================================
    //  Constructor
    //============================================================
    public TournamentRound()
    {
    }
    public TournamentRound(int numberOfContenders)
    {
        // Rounds up so an odd contender gets a group: 5 contenders give 3 groups and 8 give 4.
        var num = Mathf.CeilToInt(numberOfContenders / (float)TournamentGroup.DefaultSize);

        Groups = new List<TournamentGroup>(num);

        for(int i = 0; i < num; i++)
            Groups.Add(new TournamentGroup());
    }
    //============================================================
    //  Search
    //============================================================
    public TournamentGroup FindGroupWith(FighterProfile state)
    {
        return Groups.Find(obj => obj.Contenders.Contains(state));
    }
    //============================================================
    //  Simulation
    //============================================================
    public void SetRandomWinners()
    {
        for(int i = 0; i < Groups.Count; i++)
            Groups[i].SetRandomWinner();
    }
    //============================================================
    //  Wild Card
    //============================================================
    public void PlayWildCard(FighterProfile state)
    {
        var index    = Groups.FindIndex(obj => obj.Contenders.Contains(state));
        var halfSize = Groups.Count / 2;
        var opp      = 0;

        if(index < halfSize)
            opp = Utilities.GetRandom(halfSize, Groups.Count);
        else
            opp = Utilities.GetRandom(0, halfSize);

        Groups[opp].SwapContenders(state);
    }
    //============================================================
    //  Player support
    //============================================================
    public void AddPlayer(FighterProfile player)
    {
        for(int i = 0; i < Groups.Count; i++)
        {
            Groups[i].AddPlayer(player);
        }
    }
    //============================================================
    //  Serialisation
    //============================================================
    public JsonObject Serialise()
    {
        var output = new Dictionary<string, JsonObject>();

        output.Add("groups", Groups.ToJson());

        return output.ToJson();
    }
    public void Deserialise(JsonObject json)
    {
        Groups = json["groups"].ToList<TournamentGroup>();
    }
    //============================================================
}
