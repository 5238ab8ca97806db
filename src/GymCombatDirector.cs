/*
 * Runs gym sparring sessions on the same CombatDirector hooks, with most cinematic steps replaced
 * by immediate callbacks. EnvironmentInitialise does its own setup instead of calling the base.
 * InitialiseController picks area-specific camera paths and fighters, and both fighters are
 * dressed through AddSparringItems before IsLoaded is raised. RefereeStart still runs the shared
 * FightStartAnimation, and OnCombatStarted closes any open dialog and switches to sparring music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GymCombatDirector : CombatDirector
{
    public override float StartCameraRotation
    {
        get { return 150; }
    }

    public override string QuitTitle
    {
        get { return "quit-session"; }
    }

    public override string QuitBody
    {
        get { return "quit-session"; }
    }

    public override float MaxFighterDistance
    {
        get { return 80; }
    }

    protected override string ControllerPath
    {
        get { return "Prefabs/Combat/GymFighters"; }
    }

    public override void EnvironmentInitialise()
    {
        // The base EnvironmentInitialise is not called, so Controller, the cage camera offset and
        // the camera path names are all set here and in InitialiseController.
        Controller = InitialiseController();
        Controller.SetMaxDistance(MaxFighterDistance);
        Controller.SetActive(true);
        m_Match = Singleton<CombatInfo>.Instance.Match;

        // Counted to 3 like the arena's load task, but the fighters stay active when it completes.
        var task = new Task(
            3,
            delegate
            {
                Controller.SetAverageAvatar();
                IsLoaded = true;
            },
            null,
            null);

        Controller.Opponent.SetEquipment(
            AddSparringItems(m_Match.Opponent.Profile),
            task.Increment);

        Controller.Player.SetEquipment(
            AddSparringItems(m_Match.Player.Profile),
            task.Increment);

        Controller.SpawnSkeleton(task.Increment);

        MonoSingleton<CameraMan>.Instance.CageCam.SetInitialOffset(Controller.MovementCenter.position);

        SparringArea area = Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>().Area;
        // Hides the pleb named after the current area.
        MonoSingleton<SceneManager>.Instance.Environment.TogglePleb(area.ToString(), false);
    }

    /// <summary>
    /// Builds a CustomiseState from the profile's customisation and, for each of the two listed
    /// items, fills that item's layer with armour unless armour is already worn there. The
    /// fighter's own armour on the layer is preferred, and the listed item is only the fallback.
    /// </summary>
    public CustomiseState AddSparringItems(FighterProfile profile)
    {
        var stock = Singleton<Data>.Instance.Stock;
        var state = new CustomiseState(profile.Customisation);

        var pairs = new List<string>
            {
                "eqp862",
                "eqp907"
            };

        List<BrowseableVariant> variants = pairs.Extract(id => stock.GetEquipmentVariant(id));

        foreach (BrowseableVariant variant in variants)
        {
            EquipmentLayer layer = variant.Equipment.Layer;

            BrowseableVariant currentItem = state.GetCurrentItem(layer);
            // A layer that already holds armour is left untouched; an empty layer or a non-armour
            // item gets replaced.
            if (currentItem == null || currentItem.Equipment.IsArmour == false)
            {
                List<BrowseableVariant> onLayer = Singleton<Data>.Instance.Stock.GetEquipmentOnLayer(layer);
                onLayer.RemoveAll(v => v.Equipment.IsArmour == false);
                // Find returns the first owned armour in the layer list, or null when the fighter
                // owns none, which selects the fallback item.
                BrowseableVariant setArmour = onLayer.Find(v => profile.Inventory.HasEquipment(v.Id));
                if (setArmour != null)
                {
                    state.EquipItem(setArmour);
                }
                else
                {
                    state.EquipItem(variant);
                }
            }
        }

        return state;
    }

    /// <summary>
    /// Derives every area-specific name from the area's enum name. For an area named A this gives
    /// paths ToA1 and ToA2, KO prefix A- and the fighter group CombatA.
    /// </summary>
    private CombatFighterManager InitialiseController()
    {
        SparringArea area = Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>().Area;

        m_ToCageCameraFirst = "To" + area + "1";
        m_ToCageCameraSecond = "To" + area + "2";
        KOPathPrefix = area + "-";

        return MonoSingleton<SceneManager>.Instance.Environment.GetCombatCharacters("Combat" + area);
    }

    public override void BeginIntro(Action normal, Action skipped)
    {
        // Sparring has no intro, so the skipped branch always runs.
        skipped();
    }

    public override void ToggleDisableableObjects(bool state)
    {
    }

    public override void ShowAdvert(Action callback, bool withCamera = true)
    {
        // No advert is shown; callback runs at once.
        callback();
    }

    public override void Commentary(CommType type, object obj)
    {
        PrefabSingleton<CommentaryManager>.Instance.GetCommentary(type, obj, false);
    }

    public override void IncreaseCrowd()
    {
    }

    public override void IBRMusic()
    {
    }

    public override void SFXEndRound()
    {
    }

    public override IEnumerator IBRStart(Action callback)
    {
        yield return null;
    }

    public override IEnumerator EndAnimations(Action callback)
    {
        // Puts both fighters back at standing start positions and hides the objectives, then calls
        // callback after 1.5 seconds.
        ResetFighters(CagePosition.Standing, false, true);
        Controller.MoveFightersToStart(false);
        m_Hud.ToggleObjectives(false);

        yield return new WaitForSeconds(1.5f);
        callback();
    }

    public override void ToSummary()
    {
    }

    public override void PostIBRAnimations(Action callback)
    {
        callback();
    }

    public override void IBRAnimations(Action callback)
    {
        callback();
    }

    public override void SkipPressed()
    {
    }

    public override void RefereeStart(Action callback)
    {
        Commentary(CommType.StartRound, m_Match);
        MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(callback));
    }

    public override void KOAnimation(Action callback)
    {
        callback();
    }

    public override void SubmissionAnimation(Action callback, CagePosition pos)
    {
        callback();
    }

    public override void TKOAnimation(Action callback)
    {
        callback();
    }

    public override void PrepareSummary()
    {
    }

    public override void SetResult(WinType type)
    {
    }

    public override void FastLeave(Action<string, string> screen, Action<string, string, string> environment)
    {
        // Leaves to the Menu view of the GymHud screen; the environment delegate is not called.
        screen(typeof(GymHud).Name, "Menu");
    }

    public override void RoundStartAmbiance()
    {
    }

    public override void RoundEndAmbiance()
    {
    }

    public override void DamageAmbiance(int damage)
    {
    }

    protected override void OnCombatStarted()
    {
        // Called from FightStartAnimation before the first camera path plays.
        base.OnCombatStarted();
        PrefabSingleton<Dialogger>.Instance.CloseDialog(null);
        PrefabSingleton<MusicMan>.Instance.Sparring();
    }
}
