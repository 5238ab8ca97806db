/*
 * Tracks the player's current tournament bracket, with the saved bracket held in GameState and the
 * static tournament definition held in Data. CreateNewTournament clears the old state, builds
 * rounds that halve in size, pairs the player and generated fighters into the first round and then
 * calls Initialise to cache the state. After each match, AdvanceRound records the winner and picks
 * random winners in the other groups. If the player won, AdvanceWinners moves the winners into the
 * next round, and on the final round it records placings, league completion and a cooldown. If the
 * player lost, the tournament is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;

public class TournamentInfo : Singleton<TournamentInfo>
{
    public TournamentRound CurrentRound
    {
        get { return GameState.Fighter.Leagues.CurrentRound(); }
    }

    /// <summary>
    /// Reads State, so Initialise or CreateNewTournament must have run first; after Reset this
    /// throws.
    /// </summary>
    public bool HasWildCards
    {
        get { return State.WildCardsLeft > 0; }
    }

    public List<TournamentRound> Rounds { get; private set; }

    public Tournament Tournament { get; private set; }

    public League League { get; set; }

    public TournamentState State { get; private set; }

    public List<FighterProfile> Profiles { get; private set; }

    public bool IntroPlayed { get; private set; }

    public bool Paid { get; set; }

    /// <summary>
    /// State and Rounds point at the saved tournament in GameState, so later round changes go to
    /// the saved data.
    /// </summary>
    public void Initialise()
    {
        State = GameState.Fighter.Leagues.Tournament;
        Tournament = Singleton<Data>.Instance.Leagues.GetTournament(State.Id);
        Rounds = State.Rounds;
    }

    public void CreateNewTournament(Tournament tournament)
    {
        GameState.Fighter.Leagues.ClearTournament();
        GameState.Fighter.Leagues.SetTournament(tournament);

        // Each round gets half the previous size, for example Size 8 with 3 rounds gives rounds
        // built with 8, 4 and 2; integer division drops any remainder.
        int rounds = tournament.NumberOfRounds;
        int size = tournament.Size;
        var contenderRounds = new List<TournamentRound>(rounds);
        for (int i = 0; i < rounds; i++)
        {
            contenderRounds.Add(new TournamentRound(size));
            size /= 2;
        }

        // The champion round comes after all bracket rounds and is always built with 2.
        if (tournament.HasChamp)
        {
            contenderRounds.Add(new TournamentRound(2));
        }

        List<FighterProfile> contenders = Contenders(tournament);
        SetContenders(contenders, contenderRounds);

        Initialise();
    }

    public void CreateOldTournament()
    {
        Initialise();
    }

    //Create profiles for the tournament's fighters and put the player first
    private List<FighterProfile> Contenders(Tournament tournament)
    {
        var list = tournament.Fighters.Extract(f => f.CreateProfile());
        list.Insert(0, GameState.Fighter);
        return list;
    }

    /// <summary>
    /// Group i of the first round gets contenders 2i and 2i+1, so with four groups the list must
    /// hold at least eight profiles or GetRange throws; the player, inserted first, always lands in
    /// group 0.
    /// </summary>
    public void SetContenders(List<FighterProfile> contenders, List<TournamentRound> rounds)
    {
        Profiles = contenders;
        List<TournamentGroup> firstRound = rounds[0].Groups;
        int size = 2;
        for (int i = 0; i < firstRound.Count; i++)
        {
            int index = i * size;
            List<FighterProfile> range = contenders.GetRange(index, size);
            firstRound[i].SetContenders(range);
        }
        GameState.Fighter.Leagues.SetRounds(rounds);
    }

    /// <summary>
    /// Acts only when the profile is missing from every group of the current round and at least one
    /// wild card is left; otherwise it does nothing.
    /// </summary>
    public void UseWildCard(FighterProfile profile)
    {
        if (HasProfileLost(profile) && HasWildCards)
        {
            CurrentRound.PlayWildCard(profile);
            State.UseWildCard();
        }
    }

    /// <summary>
    /// A profile counts as lost when no group in the current round contains it.
    /// </summary>
    public bool HasProfileLost(FighterProfile profile)
    {
        TournamentGroup group = CurrentRound.FindGroupWith(profile);
        return group == null;
    }

    /// <summary>
    /// The winner's group must exist in the current round, because FindGroupWith's result is used
    /// without a null check.
    /// </summary>
    public void AdvanceRound(FighterProfile winner)
    {
        CurrentRound.FindGroupWith(winner).SetWinner(winner);
        CurrentRound.SetRandomWinners();

        //Reset the timer if the player hasn't got to finals yet
        if (GameState.Fighter.Leagues.Tournament.CurrentIndex < 3)
        {
            GameState.Fighter.Leagues.ResetTournamentTimer(Tournament.Id, Tournament.EntryTime);
        }

        if (winner == GameState.Fighter)
        {
            //Record the win, then move them up to the next round
            AdvanceWinners();
        }
        else if (winner != GameState.Fighter)
        {
            //They lost, there are no further rounds to advance to, player isn't in anymore
            GameState.Fighter.Leagues.TournamentOverCD(Tournament.Id, Tournament.Cooldown);
            GameState.Fighter.Leagues.ClearTournament();
        }
    }

    /// <summary>
    /// When the current round is already the last one, nothing is changed or saved here.
    /// </summary>
    private void AdvanceWinners()
    {
        //If there are additional rounds left to play
        if (State.CurrentIndex + 1 < Rounds.Count)
        {
            State.IncreaseIndex();
            TournamentRound lastRound = Rounds[State.CurrentIndex - 1];
            int groupIndex = 0;
            var contenders = new List<FighterProfile>();

            for (int i = 0; i < lastRound.Groups.Count; i++)
            {
                //Put the winners into a list as contenders for the new round
                contenders.Add(lastRound.Groups[i].Winner);

                //Add the champ in if need be
                if (Tournament.HasChamp && State.CurrentIndex == Rounds.Count - 2)
                {
                    contenders.Add(new FighterProfile(Tournament.Champ));
                }

                //Only set the new contenders if we have enough
                //But don't do it if we're on the last round, because there are only two fighters at that point
                if (State.CurrentIndex + 1 < Rounds.Count)
                {
                    // Winners are paired in order, so winners w0 to w3 from four groups fill group
                    // 0 with w0 and w1 and group 1 with w2 and w3.
                    if (contenders.Count == 2)
                    {
                        CurrentRound.Groups[groupIndex].SetContenders(contenders);
                        contenders = new List<FighterProfile>();
                        groupIndex++;
                    }
                }
                else
                {
                    // In the last round each pass sets the group from the contenders gathered so
                    // far and picks its winner at random, then records group 0 of the previous
                    // round as winner and loser.
                    CurrentRound.Groups[groupIndex].SetContenders(contenders);
                    CurrentRound.Groups[groupIndex].SetRandomWinner();

                    State.SetWinners(Tuple.Create(lastRound.Groups[0].Winner, lastRound.Groups[0].GetLoser()));

                    if (State.Winners.A == GameState.Fighter || State.Winners.B == GameState.Fighter)
                    {
                        League league = Singleton<Data>.Instance.Leagues.GetLeagueByTournament(State.Id);

                        if (league != null)
                        {
                            // The player is placed 0 for winning that group and 1 for losing it.
                            if (lastRound.Groups[0].Winner == GameState.Fighter)
                            {
                                GameState.Fighter.Leagues.CompleteTournament(league.Id, State.Id, 0);
                            }
                            else
                            {
                                GameState.Fighter.Leagues.CompleteTournament(league.Id, State.Id, 1);
                            }

                            //get the last tournament within a league
                            Tournament lastTournament = league.FinalTournament();

                            //if this tournament is the final tournament within a league
                            if (lastTournament != null && lastTournament.Id == State.Id)
                            {
                                GameState.Fighter.Leagues.CompleteLeague(league);
                            }
                        }
                    }

                    // The cooldown starts whether or not the player finished among the recorded
                    // winners.
                    Tournament tour = Singleton<Data>.Instance.Leagues.GetTournament(State.Id);
                    GameState.Fighter.Leagues.TournamentOverCD(tour.Id, tour.Cooldown);
                }
            }

            // Saves only when there was a further round to move into.
            GameState.Fighter.Leagues.Save();
        }
    }

    public void Clear()
    {
        IntroPlayed = true;
        Paid = false;
    }

    /// <summary>
    /// Drops the cached references only; the saved tournament in GameState is kept, so Initialise
    /// can restore them.
    /// </summary>
    public void Reset()
    {
        State = null;
        Tournament = null;
        Rounds = null;
    }
}
