/*
 * Shortcut constructors for common currency and energy rewards. Only Soft takes a location, so
 * Hard and Energy keep the default of Misc.
 */
namespace LanbeTia.Unity.Mmaf
{
	public static class RewardFactory
    {
		public static Reward Soft(int value, RewardLocation location = RewardLocation.Misc)
        {
            return new Reward(RewardType.Soft, value, location);
        }

        public static Reward Hard(int value)
        {
            return new Reward(RewardType.Hard, value);
        }

        public static Reward Energy(int value)
        {
            return new Reward(RewardType.Energy, value);
        }

        /// <summary>
        /// The amount is computed at call time from the current match in CombatInfo.
        /// </summary>
        public static Reward FightEarnings()
        {
			return Soft(RewardFormula.FightEarnings(), RewardLocation.Fight);
        }
    }
}
