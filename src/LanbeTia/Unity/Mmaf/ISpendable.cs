namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Spendable.
    /// </summary>
    public interface ISpendable
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the cost.
        /// </summary>
        Cost Cost { get; }
    }
}
