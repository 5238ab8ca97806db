namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Base class for saved state that belongs to the user as a whole, such as friends, quests or
    /// the network account.
    /// </summary>
    public abstract class UserSaveState : HybridSaveState
    {
        /// <summary>
        /// Called once the whole user and every fighter have been read.
        /// </summary>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="fighter">
        /// Always null for a user state.
        /// </param>
        public sealed override void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            OnDeserialised(user);
        }

        /// <summary>
        /// Called once the whole user and every fighter have been read.
        /// </summary>
        /// <param name="user">
        /// The user.
        /// </param>
        public virtual void OnDeserialised(UserProfile user)
        {
        }
    }
}
