/*
 * Holds string IDs for leaderboards and achievements, one const field each, named by category
 * prefix.
 */
namespace mmaf
{
    /// <summary>
    /// Holds 8 leaderboard_ fields and 14 achievement_ fields, mixed in no sorted order. Because
    /// they are const, the C# compiler copies each value into every assembly that reads it, so an
    /// edited value takes effect in other assemblies only after they are recompiled.
    /// </summary>
    public static class GPGSIds
    {
        public const string leaderboard_sbg = "LEADERBOARD_SBG_ID";
        public const string leaderboard_grapplers_quest = "LEADERBOARD_GRAPPLERS_QUEST_ID";
        public const string achievement_knockout_artist = "ACHIEVEMENT_KNOCKOUT_ARTIST_ID";
        public const string leaderboard_all_fighters = "LEADERBOARD_ALL_FIGHTERS_ID";
        public const string achievement_orange_belt = "ACHIEVEMENT_ORANGE_BELT_ID";
        public const string achievement_second_rounder = "ACHIEVEMENT_SECOND_ROUNDER_ID";
        public const string achievement_loser = "ACHIEVEMENT_LOSER_ID";
        public const string achievement_blue_belt = "ACHIEVEMENT_BLUE_BELT_ID";
        public const string achievement_buddy_brawl = "ACHIEVEMENT_BUDDY_BRAWL_ID";
        public const string achievement_third_rounder = "ACHIEVEMENT_THIRD_ROUNDER_ID";
        public const string leaderboard_elite_mma = "LEADERBOARD_ELITE_MMA_ID";
        public const string leaderboard_tristar = "LEADERBOARD_TRISTAR_ID";
        public const string achievement_contender = "ACHIEVEMENT_CONTENDER_ID";
        public const string achievement_yellow_belt = "ACHIEVEMENT_YELLOW_BELT_ID";
        public const string achievement_first_rounder = "ACHIEVEMENT_FIRST_ROUNDER_ID";
        public const string achievement_green_belt = "ACHIEVEMENT_GREEN_BELT_ID";
        public const string leaderboard_london_shootfighters = "LEADERBOARD_LONDON_SHOOTFIGHTERS_ID";
        public const string achievement_red_belt = "ACHIEVEMENT_RED_BELT_ID";
        public const string achievement_purple_belt = "ACHIEVEMENT_PURPLE_BELT_ID";
        public const string achievement_friendly_dispute = "ACHIEVEMENT_FRIENDLY_DISPUTE_ID";
        public const string leaderboard_american_top_team = "LEADERBOARD_AMERICAN_TOP_TEAM_ID";
        public const string leaderboard_team_samurai = "LEADERBOARD_TEAM_SAMURAI_ID";
    }
}
