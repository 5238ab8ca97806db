namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The referee's animator "State" numbers: 1 walk-in, 2 and 3 raise left or right, 4 start
    /// pose, 5 decision idle.
    /// </summary>
    public static class ebAnimations
    {
        public const int START = 1;
        public const int JUDGELEFT = 2;
        public const int JUDGERIGHT = 3;
        public const int DEFAULT = 4;
        public const int IDLE = 5;
    }
}
