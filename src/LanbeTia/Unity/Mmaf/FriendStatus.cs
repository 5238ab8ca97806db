namespace LanbeTia.Unity.Mmaf 
{
    /// <summary>
    /// The friend status.
    /// </summary>
    public enum FriendStatus
    {
        /// <summary>
        /// Values are implicit, so None (0) is the default and Search is 4.
        /// </summary>
        None,
        Accepted,
        Request,
        Pending,
        Search
    }
}
