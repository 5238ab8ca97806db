namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The toasts the game shows: info messages whose text type picks the localised text, keys
    /// "message-{type}-title" and so on.
    /// </summary>
    public static class ToastFactory
    {
        public static MessageState FriendReceived(string username)
        {
            return Friend("friend-received", username);
        }

        public static MessageState FriendAccepted(string username)
        {
            return Friend("friend-accepted", username);
        }

        public static MessageState ScreenshotFail()
        {
            return MessageFactory.ScreenshotFailed();
        }

        public static MessageState GameStateSave()
        {
            return new MessageState("save");
        }

        public static MessageState CannotUnequip()
        {
            return new MessageState("unequip");
        }

        /// <summary>
        /// The username fills the summaries, as in a friend message.
        /// </summary>
        private static MessageState Friend(string type, string username)
        {
            var toast = new MessageState(type);

            toast.SetShortSummary(username);
            toast.SetLongSummary(username);

            return toast;
        }
    }
}
