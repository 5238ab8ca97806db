/*
 * Kinds of server message, explicitly numbered 0 to 8, so reordering the members keeps their
 * values.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum ServerMessageType
    {
        Combat = 0,
        Challenge = 1,
        Chat = 2,
        Message = 3,
        Friend = 4,
        Version = 5,
        Reward = 6,
        ServerVersion = 7,
        Info = 8
    }
}
