/*
 * Turns the arena director into the tutorial fight. Commentary is silenced, and the referee start
 * first plays the TutorialCombatRules camera path with its dialog.
 */
using System;

public class TutorialCombatDirector : ArenaCombatDirector
{
    public override void Commentary(CommType type, object obj)
    {
    }

    public override void RefereeStart(Action callback)
    {
        PrefabSingleton<Dialogger>.Instance.CloseDialog(null);
        SplinePath path = MonoSingleton<SceneManager>.Instance.Environment.Paths["TutorialCombatRules"];
        // The path's CloseDialog event closes the dialog partway through. FightStartAnimation
        // starts only when the path ends.
        path.RegisterEvent("CloseDialog", () => PrefabSingleton<Dialogger>.Instance.CloseDialog(null));

        MonoSingleton<CameraMan>.Instance.PlayPath(
            "TutorialCombatRules",
            0f,
            1f,
            delegate
                {
                    MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(callback));
                });

        PrefabSingleton<MusicMan>.Instance.FightIntro(null);

        PrefabSingleton<AmbianceManager>.Instance.FightIntro();

        PrefabSingleton<Dialogger>.Instance.DestroyDialog(null);

        // The tutorial event index is advanced before the next tutorial event is raised.
        GameState.User.Tutorial.UpdateEventIndex();
        PrefabSingleton<Dialogger>.Instance.TutorialEvent(null, null, null, false);
    }

    public event Action CombatComplete = () => { };
}
