/*
 * Declares shared enums for shop, sparring, training, trail and transition states, plus a
 * sprite-loading delegate; each enum counts up from 0 in declaration order, so reordering members
 * changes their numbers.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Returns void, so the loaded Sprite reaches the caller only through the callback argument.
    /// </summary>
    public delegate void SpriteLoader(UnityEngine.MonoBehaviour host, Action<UnityEngine.Sprite> callback, string suffix);

    public enum ShopFighterState
    {
        Idle,
        Head,
        Body,
        Arms,
        Hands1,
        Hands2,
        Legs,
        Feet
    }

    public enum ShopSort
    {
        Newest,
        PriceDescending,
        PriceAscending,
        Nicknames
    }

    public enum SparringArea
    {
        Cage,
        Ring,
        Mat
    }

    public enum SparringType
    {
        Offence,
        Defence,
        Discipline,
        GateKeeper
    }

    /// <summary>
    /// None is declared last, so its value is 2 and default(SuccessCondition) is Success, not None.
    /// </summary>
    public enum SuccessCondition
    {
        Success,
        Fail,
        None
    }

    public enum TangentMode
    {
        Free,
        Aligned,
        Mirrored
    }

    public enum TrailType
    {
        None,
        OrangeSmall,
        OrangeMedium,
        OrangeLarge,
        Blue
    }

    public enum TrainingLocation
    {
        None,
        Minigame,
        Sparring
    }

    public enum TransitionDirection
    {
        None,
        Forward,
        Backward,
        Left,
        Right
    }

    public enum TransitionType
    {
        Enter,
        Exit
    }
}
