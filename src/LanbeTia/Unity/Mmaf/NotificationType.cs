namespace LanbeTia.Unity.Mmaf 
{
    /// <summary>
    /// The types of notifications.
    /// </summary>
    public enum NotificationType
    {
        /* Basic - do not change these */
        Energy                = 0,
        Conditioning          = 1,
        Sponsor               = 2,

        /* Nagging */
        Nagging               = 3,
        /// <summary>
        /// The numbered members follow Nagging, so NaggingN is 3 + N; NaggingSeven is 10.
        /// </summary>
        NaggingOne            = 4,
        NaggingTwo            = 5,
        NaggingThree          = 6,
        NaggingFour           = 7,
        NaggingFive           = 8,
        NaggingSix            = 9,
        NaggingSeven          =10,
    }
}
