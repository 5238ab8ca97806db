/*
 * One bracket slot of a tournament, holding normally two contenders and an optional winner. The
 * user's own fighter is never written out. Serialise records only which slot it held, and
 * Deserialise saves that slot and the winner id. AddPlayer must then run to put the user's fighter
 * back and resolve the winner. Other contenders are rebuilt either from generic fighter data or
 * from league fighters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Bundles;
using LanbeTia.Unity.Mmaf;

public class TournamentGroup : ISerialisable, IDeserialisable
{
    //============================================================
    //  Constants
    //============================================================
    public const int DefaultSize = 2;
    //============================================================
    //  Mutable
    //============================================================
    private int    m_UserPos  = int.MaxValue;
    /// <summary>
    /// Winner id kept from loading so the winner can be resolved once the user's fighter is
    /// inserted.
    /// </summary>
    private string m_WinnerId = string.Empty;
    //============================================================
    //  Properties
    //============================================================
    public List<FighterProfile> Contenders { get; private set; }
    public FighterProfile       Winner     { get; private set; }
    public bool                 HasWinner  { get { return Winner != null; } }
    //============================================================
    //  Constructor
    //============================================================
    public TournamentGroup()
    {
        Contenders = new List<FighterProfile>();
    }
    //============================================================
    //  Set & Swap
    //============================================================
    public void SetContenders(List<FighterProfile> contenders)
    {
        Contenders = new List<FighterProfile>(contenders);
    }
    /// <summary>
    /// Works only on a full group of two. It replaces a random contender with swapee and returns
    /// the one removed. With any other count the group is unchanged and null is returned.
    /// </summary>
    public FighterProfile SwapContenders(FighterProfile swapee)
    {
        if(Contenders.Count == DefaultSize)
        {
            var swapped = Contenders.GetRandom();

            Contenders.Remove(swapped);
            Contenders.Add(swapee);

            return swapped;
        }

        return null;
    }
    //============================================================
    //  Get
    //============================================================
    public FighterProfile GetOther(FighterProfile state)
    {
        if(Contenders[0] == state)
            return Contenders[1];
        else
            return Contenders[0];
    }
    public FighterProfile GetLoser()
    {
        return GetOther(Winner);
    }
    /// <summary>
    /// The first winner set is kept; later calls do nothing.
    /// </summary>
    public void SetWinner(FighterProfile winner)
    {
        if(Winner == null)
            Winner = winner;
    }
    public void SetRandomWinner()
    {
        if(Winner == null)
            SetWinner(Contenders[Utilities.GetRandom(0, Contenders.Count)]);
    }
    //============================================================
    //  Player support
    //============================================================
    public void AddPlayer(FighterProfile player)
    {
        if(m_UserPos == 0)
        {
            Contenders.Insert(0, player);

            Winner = Contenders.FindById(m_WinnerId);
        }
        else if(m_UserPos == 1)
        {
            Contenders.Insert(1, player);

            Winner = Contenders.FindById(m_WinnerId);
        }
    }
    //============================================================
    //  Serialisation
    //============================================================
    public JsonObject Serialise()
    {
        var output = new Dictionary<string, JsonObject>();

        // Contenders owned by the user are omitted, because they are re-added through AddPlayer
        // after loading.
        if(Contenders.Count > 0 && GameState.User.Fighters.Contains(Contenders[0]) == false)
            output.Add("con1", Contenders[0].TournamentSerialise());

        if(Contenders.Count > 1 && GameState.User.Fighters.Contains(Contenders[1]) == false)
            output.Add("con2", Contenders[1].TournamentSerialise());

        // Slot 0 is checked before slot 1, so if the user owns both, 0 is recorded.
        var userPos = int.MaxValue;

        if(Contenders.Count > 0 && GameState.User.Fighters.Contains(Contenders[0]))
            userPos = 0;
        else if(Contenders.Count > 1 && GameState.User.Fighters.Contains(Contenders[1]))
            userPos = 1;

        output.Add("user", userPos.ToJson());
        
        if(Winner != null)
            output.Add("winner", Winner.Id.ToJson());

        return output.ToJson();
    }
    public void Deserialise(JsonObject json)
    {
        Contenders = new List<FighterProfile>();

        m_UserPos = json["user"].Int;

        DeserialiseContender(json, "con1");
        DeserialiseContender(json, "con2");

        if(json.Contains("winner"))
        {
            m_WinnerId = json["winner"].String;

            // With a user slot saved, the winner may be the user's fighter, which is not in the
            // list yet, so resolution waits for AddPlayer.
            if(m_UserPos == int.MaxValue)
                Winner = Contenders.FindById(m_WinnerId);
        }
    }
    /// <summary>
    /// A missing key adds nothing. Data without "nickname" is looked up as a generic fighter and
    /// skipped when not found. Data with "nickname" comes from the league fighters.
    /// </summary>
    private void DeserialiseContender(JsonObject json, string key)
    {
        if(json.Contains(key))
        {
            var id = json[key]["id"].String;

            if(json[key].Contains("nickname") == false)
            {
                var generic = Singleton<Data>.Instance.Fighter.GetFighterInfo(id);

                if(generic != null)
                    Contenders.Add(new FighterProfile(generic));
            }
            else
                Contenders.Add(Singleton<Data>.Instance.Leagues.GetFighter(id).CreateProfile());
        }
    }
    //============================================================
}
