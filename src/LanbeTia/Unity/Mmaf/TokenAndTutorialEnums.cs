/*
 * Declares the token colours and symbols and the enums that drive the tutorial: the screen area,
 * effect type, hand gesture, pointer path and stage. Every enum takes default int values from 0 in
 * declaration order, so stored or compared values depend on member order.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    public enum TokenColour
    {
        Blue,
        Purple,
        Red,
        Yellow,
        Green,
        LightGrey,
        DarkGrey
    }

    public enum TokenSymbol
    {
        Circle,
        Triangle,
        Rectangle,
        Diamond,
        Pizza,
        Pentagon,
        Plus,
        Cross
    }

    public enum TutorialArea
    {
        DisciplineSelect,
        SessionSelect,
        Achievements,
        Rankings,
        Store,
        Profile,
        QuickFight,
        TournamentFight,
        /// <summary>
        /// The trailing comma is allowed in C# and adds no member; Fight is 8.
        /// </summary>
        Fight,
    }

    public enum TutorialFxType
    {
        /// <summary>
        /// None is 0, so an unset TutorialFxType field reads as None.
        /// </summary>
        None,
        SmallCard,
        SmallCardPerk,
        SmallStamina,
        SmallTarget,
        SmallValue,
        SmallPerk,
        BigStamina,
        BigTarget,
        BigValue,
        CollideStamina,
        CollideTarget,
        CollideValue,
        HealthPlayer,
        HealthOpponent,
        StaminaPlayer,
        StaminaOpponent,
        StaminaRegen,
        Currency,
        Quests,
        Lock,
        HardTab,
        SoftTab,
        CurrencyTab,
        Discipline,
        DeckMove,
        TrainingStars,
        TrainingReward,
        StaminaGainTop,
        StaminaGainMid,
        StaminaGainBot,
        StaminaLossTop,
        StaminaLossMid,
        StaminaLossBot,
        HealthLossOpponent,
        HealthLossPlayer
    }

    public enum TutorialHandType
    {
        TapLeft,
        TapRight,
        HoldLeft,
        HoldRight,
        Disciplines,
        Moves,
        Bodies,
        Swipe,
        DragDrop
    }

    public enum TutorialPathType
    {
        Hud,
        Dialog,
        Environment
    }

    /// <summary>
    /// Values run from None (0) through Complete (10), so numeric comparisons between stages follow
    /// the declaration order.
    /// </summary>
    public enum TutorialStage
    {
        None,
        CreateFighter,
        IntroFight,
        ChooseDisciplines,
        TrainingFight,
        TrainingReward,
        CareerFight,
        CareerReward,
        PurchaseEquipment,
        QuestReward,
        Complete
    }
}
