/* System */	using System;

/// <summary>
/// Data for one friend tile, filled through its setters; the constructor starts every field at an
/// empty string, false, zero or None.
/// </summary>
public class FriendTileInfo : GameData {
    public  string  UserId              { get; private set; }
    public  string  Username            { get; private set; }
    public  string  FighterId           { get; private set; }
    public  string  Nickname            { get; private set; }
    public  int     FighterLevel        { get; private set; }
    public  bool    IsSearch            { get; private set; }
    public  bool    IsPending           { get; private set; }
    public  bool    HasNoFighter        { get; private set; }
    public  FriendTileStatus Status     { get; private set; }
    public  string  FacebookId          { get; private set; }

    public FriendTileInfo() {
        SetUserId       (string.Empty);
        SetUsername     (string.Empty);
        SetActiveFighterId      (string.Empty);
        SetStatus       (FriendTileStatus.None);
        Nickname        = string.Empty;
        FighterLevel    = 0;
        SetSearch       (false);
        SetPending      (false);
        HasNoFighter    = false;
        SetFacebookId   (string.Empty);
    }

    public void SetStatus       (FriendTileStatus status){ Status   = status; }
    public void SetUserId       (string id)             { UserId    = id; }
    public void SetActiveFighterId      (string id)             { FighterId     = id; }
    /// <summary>
    /// Username is assigned only while FacebookId equals the empty string; once a non-empty
    /// Facebook id is set, later calls leave the username as it was.
    /// </summary>
    public void SetUsername     (string name)           { if (FacebookId == string.Empty) Username    = name; }
    /// <summary>
    /// Writes the m_Id field inherited from GameData.
    /// </summary>
    public void SetId           (string id)             { m_Id      = id; }

    public void SetFighter(string name, int level) {
        Nickname        = name;
        FighterLevel    = level;
    }

    /// <summary>
    /// Flags HasNoFighter and puts fixed text in Nickname, so FriendTile, which locks tiles with an
    /// empty nickname, still shows the entry; status is cleared so no indicator appears.
    /// </summary>
    public void NoFighter() {
        HasNoFighter    = true;
        Nickname        = "No Fighter Selected";
        SetStatus       (FriendTileStatus.None);
    }

    /// <summary>
    /// Same as NoFighter, but the text reports a server failure.
    /// </summary>
    public void UnableToRetrieve() {
        HasNoFighter	= true;
		Nickname		= "Unable to Reach Server";
		SetStatus		(FriendTileStatus.None);
	}

    public void SetFacebookId(string fb) {
         FacebookId = fb;
    }

    public void SetSearch(bool state) {
        IsSearch = state;
    }

    public void SetPending(bool state) {
        IsPending = state;
    }
}
