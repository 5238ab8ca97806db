/*
 * Gym environment that loads the current team's scene, moves its model under this environment,
 * then loads every pleb pair before reporting ready.
 */
using UnityEngine;

public class GymController : EnvironmentController
{
  public override void Initialise(System.Action callback)
  {
    // The completion step runs after two increments: one from the base Initialise, which fires at
    // once, and one once the team scene has been moved in.
    var task = new Task(2, () => OnTeamGymLoaded(callback));

    base.Initialise(task.Increment);
    SetTeam(GameState.Fighter.Team.CurrentTeam, task.Increment);
  }

  public override void OnSwitchScreen()
  {
    base.OnSwitchScreen();

    // Resets rotation where a FighterController is present and hides every fighter child except
    // the Plebs group.
    for (int i = 0; i < m_FighterRoot.childCount; i++)
    {
      Transform child = m_FighterRoot.GetChild(i);
      if (child.name != "Plebs")
      {
        FighterController controller = child.GetComponent<FighterController>();
        if (controller != null)
        {
          controller.ResetRotatation();
        }
        child.SetActive(false);
      }
    }
  }

  void SetTeam(Team team, System.Action callback)
  {
    // The scene name is the team's Id.
    var sceneLoad = Application.LoadLevelAsync(team.Id);
    this.WaitUntil(() => sceneLoad.isDone, () => OnLoadedScene(callback));
  }

  void OnLoadedGymBundle(string sceneName, AssetBundle bundle, System.Action callback)
  {
    var assetLoad = bundle.LoadAllAssetsAsync();
    this.WaitUntil(() => assetLoad.isDone, () =>
    {
      var sceneLoad = Application.LoadLevelAsync(sceneName);
      this.WaitUntil(() => sceneLoad.isDone, () => OnLoadedScene(callback));
    });
  }

  void OnLoadedScene(System.Action callback)
  {
    GameObject gymRoot = GameObject.Find("GymRoot");
    Transform model = gymRoot.transform.FindChild("Model");

    m_ModelRoot.DestroyChildren();
    // Reparenting removes the child from the model, so index 0 is always the next one; SetParent's
    // true keeps world positions.
    while (model.childCount > 0)
    {
      Transform child = model.GetChild(0);
      child.SetParent(m_ModelRoot, true);
    }
    GameObject.Destroy(gymRoot);

    // Waits LoadFrames frames after the move before continuing.
    this.WaitForFrames(LoadFrames, callback);
  }

  void OnTeamGymLoaded(System.Action callback)
  {
    var plebControllers = m_FighterRoot.GetComponentsInChildren<PlebPairController>().ToList();
    // The callback runs after each pleb pair controller has called Increment from its Load.
    var task = new Task(plebControllers.Count, callback);

    plebControllers.ForEach(p => p.Load(task.Increment));
  }
}
