namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The TopBar interface.
    /// </summary>
    public interface ITopBar
    {
        /// <summary>
        /// Updates the currency amounts.
        /// </summary>
        void UpdateFields();

        /// <summary>
        /// Switches to tutorial mode.
        /// </summary>
        void EnableTutorialMode();
    }
}
