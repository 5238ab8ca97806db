/*
 * Records one round as a list of turns and forwards each statistics request to every turn in
 * order. Methods taking two FighterStamp objects pass the left and right stamps to the TurnStamp
 * method of the same name for each turn, so the stamps see every turn of the round. Methods
 * returning int add up the per-turn totals. An empty round calls nothing on the stamps and returns
 * 0 from every sum.
 */
using System.Collections.Generic;

public class RoundStamp
{
    public List<TurnStamp> Turns;
    /// <summary>
    /// The turn most recently added by AddNewTurn; it stays null until the first call.
    /// </summary>
    public TurnStamp CurrentTurn;

    public RoundStamp()
    {
        Turns = new List<TurnStamp>();
    }

    /// <summary>
    /// Builds a turn from the given results, appends it to Turns and makes it CurrentTurn, so Turns
    /// keeps the order in which turns were added.
    /// </summary>
    public void AddNewTurn(List<CruncherResult> results)
    {
        CurrentTurn = new TurnStamp();
        CurrentTurn.SetResults(results);
        Turns.Add(CurrentTurn);
    }

    /// <summary>
    /// Turns are visited from first to last; every forwarding method below uses the same loop, only
    /// the TurnStamp method called differs.
    /// </summary>
    public void HealthTotal(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].HealthTotal(left, right);
        }
    }

    public void Strikes(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].Strikes(left, right);
        }
    }

    public void StrikeDefense(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].StrikeDefense(left, right);
        }
    }

    public void Takedowns(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].Takedowns(left, right);
        }
    }

    public void StatsBySecondaries(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].StatsBySecondaries(left, right);
        }
    }

    public void Targets(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].Targets(left, right);
        }
    }

    public void HighValues(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].HighValues(left, right);
        }
    }

    public void NoDamageRecieved(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].NoDamageRecieved(left, right);
        }
    }

    public void CagePositions(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].CagePositions(left, right);
        }
    }

    public void StaminaUsed(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].StaminaUsed(left, right);
        }
    }

    public void Weaknesses(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].Weaknesses(left, right);
        }
    }

    public void CombatMinigames(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].CombatMinigames(left, right);
        }
    }

    public void BiggestHit(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].BiggestHit(left, right);
        }
    }

    public void MovesInTurn(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Turns.Count; i++)
        {
            Turns[i].MovesInTurn(left, right);
        }
    }

    /// <summary>
    /// Total moves over all turns, summed from each TurnStamp's own count.
    /// </summary>
    public int MovesUsed()
    {
        int moves = 0;
        for (int i = 0; i < Turns.Count; i++)
        {
            moves += Turns[i].MovesUsed();
        }

        return moves;
    }

    /// <summary>
    /// Damage taken, dealt and blocked are each summed the same way, turn by turn, starting from 0.
    /// </summary>
    public int DamageTaken()
    {
        int damage = 0;
        for (int i = 0; i < Turns.Count; i++)
        {
            damage += Turns[i].DamageTaken();
        }

        return damage;
    }

    public int DamageDealt()
    {
        int damage = 0;
        for (int i = 0; i < Turns.Count; i++)
        {
            damage += Turns[i].DamageDealt();
        }

        return damage;
    }

    public int DamageBlocked()
    {
        int blocked = 0;
        for (int i = 0; i < Turns.Count; i++)
        {
            blocked += Turns[i].DamageBlocked();
        }

        return blocked;
    }
}
