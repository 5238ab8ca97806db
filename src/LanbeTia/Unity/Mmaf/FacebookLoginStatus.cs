namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The facebook login status enum type.
    /// </summary>
    public enum FacebookLoginStatus
    {
        // On a successfull login
        Success = 0,

        // if login fails
        LoginFail = 1,

        // if graph of login fails.
        GraphFail = 2,

        // if linking a facebook to an account fails
        MergeFail
    }
}
