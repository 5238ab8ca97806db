/*
 * Read-only identity of an opponent: a version as text and as an integer, plus user, username and
 * fighter ids.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The opponent.
    /// </summary>
    public interface IOpponent
    {
        string Version { get; }

        int VersionInt { get; }

        string UserId { get; }

        string Username { get; }

        string FighterId { get; }
    }
}
