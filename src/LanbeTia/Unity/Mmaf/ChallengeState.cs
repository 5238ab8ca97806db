/*
 * Challenge states with implicit values from None 0 to Old 13. The grouping comments don't affect
 * numbering, so Request is 3 and Requesting is 8.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    #region Enum - ChallengeState

    public enum ChallengeState
    {
        None,
        Waiting,
        Choosing,

        // Outgoing
        Request,
        Accept,
        Reject,

        // Incoming
        Cancelled,
        Quit,

        // Old Enums
        Requesting,
        Accepted,
        Rejected,

        Joining,
        Join,

        Old
    }

    #endregion
}
