/// <summary>
/// Plain holder for the challenge in progress; every setter overwrites its value with no checks, so
/// callers must keep message, session, state and index consistent.
/// </summary>
public class ChallengeMessageHandler
{

    #region  Properties

    //keep track of current message dialog
    public ChallengeMessage Message { get; private set; }

    //need a string just to make sure we are in the right challenge
    public string SessionId { get; private set; }

    //Let us know the current state of things
    public ChallengeState CurrentState { get; private set; }

    //Let us know the current index of quiz answers
    public int Index { get; private set; }

    #endregion

    public void SetMessage(ChallengeMessage message)
    {
        Message = message;
    }

    public void SetSession(string id)
    {
        SessionId = id;
    }

    public void SetState(ChallengeState state)
    {
        CurrentState = state;
    }

    /// <summary>
    /// Index is stored as given, so callers must keep it within the quiz's answers.
    /// </summary>
    public void SetIndex(int index)
    {
        Index = index;
    }
}
