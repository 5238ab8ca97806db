/*
 * Creates soft-currency rewards, including the payout for the fight in CombatInfo.Instance.Match.
 * The payout grows with the average level of both fighters. The loss share is always paid, and the
 * victory share is added only when the player won.
 */
using UnityEngine;

public static class RewardFactory
{
    #region Constants
    private const float TournamentMultiplier = 1f;
    private const float LossMultiplier = 0.7f;
    private const float Multiplier = 0.2f;
    private const int Increment = 18;
    private const int Base = 525;
    #endregion

    public static Reward Soft(int value)
    {
        return new Reward(RewardType.Soft, value);
    }

    #region Fight Earnings
    public static Reward FightEarnings()
    {
        return Soft(GetFightEarnings());
    }
    private static int GetFightEarnings()
    {
        var fight_info = CombatInfo.Instance.Match;

        bool won = fight_info.Result.Winner == fight_info.Player;
        int opponent_level = fight_info.Opponent.Profile.State.Level;
        int player_level = fight_info.Player.Profile.State.Level;

        // With levels 5 and 7, average_level is 5. level_multiplier is then 2, level_unit is 90
        // and base_earnings is 705. Before rounding, that gives a victory share of 211.5 and a
        // loss share of 493.5. Two level-1 fighters give a base of 525.
        float average_level = (opponent_level + player_level) * 0.5f - 1;
        float level_multiplier = (average_level * Multiplier) + 1;

        float level_unit = (average_level * Increment);
        float base_earnings = (level_multiplier * level_unit) + Base;

        // TournamentMultiplier is 1, so the tournament branch leaves the amount unchanged.
        if (TournamentInfo.Instance.Tournament != null)
            base_earnings *= TournamentMultiplier;

        int victory_earnings = (int)(base_earnings * 0.3f).RoundToNearest(5f);
        int lose_earnings = (int)(base_earnings * LossMultiplier).RoundToNearest(5f).Max(5f);

        // The loss share is paid whatever the result, and the victory share is added on top for a
        // win.
        return lose_earnings + (won ? victory_earnings : 0);
    }
    #endregion
}
