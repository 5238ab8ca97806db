namespace LanbeTia.Unity.Mmaf 
{
    /// <summary>
    /// None (0) is the default.
    /// </summary>
    public enum LanguageType
    {
        // Default value.
        None,

        // English.
        English,

        // Portuguese.
        Portuguese
    }
}
