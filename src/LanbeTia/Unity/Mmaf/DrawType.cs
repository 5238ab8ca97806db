namespace LanbeTia.Unity.Mmaf 
{
    #region enum

    /* Enum Types */

    /// <summary>
    /// The drawing type.
    /// </summary>
    public enum DrawType 
    {
        /// <summary>
        /// Only parent does drawing.
        /// </summary>
        Basic          = 0,

        /// <summary>
        /// Order of serialize is used for drawing.
        /// </summary>
        Ordered        = 1,

        /// <summary>
        /// Uses discipline rule set - establised.
        /// </summary>
        DisciplineRules= 2,

        /// <summary>
        /// Uses deck rule set - established.
        /// </summary>
        Deck           = 3
    }

    #endregion
}
