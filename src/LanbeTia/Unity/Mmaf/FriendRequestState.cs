/*
 * Request actions with implicit values, from None 0 to Remove 5.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum

    public enum FriendRequestState
    {
        None,
        Accept,
        Reject,
        Cancel,
        Request,
        Remove
    }

    #endregion
}
