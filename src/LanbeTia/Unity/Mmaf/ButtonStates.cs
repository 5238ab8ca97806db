namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The button color enum.
    /// </summary>
    public enum ButtonColour
    {
        /// <summary>
        /// Blue (0) is the default. Members are alphabetical, so adding one in order shifts every
        /// later value.
        /// </summary>
        Blue,
        Dark,
        Green,
        Light,
        Purple,
        Red,
        Yellow,
    }

    /// <summary>
    /// The button shrink enum.
    /// </summary>
    public enum ButtonShrink
    {
        /// <summary>
        /// None (0) is the default shrink.
        /// </summary>
        None,
        Small,
        Large
    }

    /// <summary>
    /// The button trigger enum.
    /// </summary>
    public enum ButtonTrigger
    {
         // Button pressed normally.
         Normal,

         // If a button has been pressed and held.
         Pressed,

         // Once the trigger has been completed.
         ValidTap,

         // If a button has been pressed and held - but the trigger has not been completed.
         InvalidTap
    }
}
