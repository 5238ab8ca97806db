/*
 * Panel that shows the active sponsors as tiles. On Start it tries a random number of times to add
 * a fresh sponsor, then shows itself. Unlike SponsorDialog, sponsors added here are not saved to
 * the server.
 */
using System;

using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class SponsorPanel : HudPanel
{
  SponsorTilePanel m_Sponsors;

  protected override void Awake()
  {
    base.Awake();

    m_Sponsors = this.GetPanelAtIndexAs<SponsorTilePanel>(0);
    m_Sponsors.Selected += OnTileSelected;
  }

  void Start()
  {
    // Each pass adds only while no new sponsor exists, so later passes may do nothing.
    var n = Utilities.GetRandom(1, 4);
    for (int i = 0; i < n; i++)
    {
      if (!GameState.Fighter.Sponsors.HasNew)
      {
        GetNewSponsor(true);
      }
    }

    Show(TransitionDirection.Forward, delegate { });
  }

  public override void Show(TransitionDirection direction, Action callback)
  {
    // The callback runs once both the base show and the tile population have finished.
    var task = new Task(2, callback);
    base.Show(direction, task.Increment);

    var sponsors = Singleton<Data>.Instance.Sponsor.GetActive();
    m_Sponsors.Populate(sponsors, direction, task.Increment);
  }

  void OnTileSelected(SponsorTile tile)
  {
    Debug.Log("Tile Selected: " + tile.name + "\n");
  }

  void OnSwap(SponsorState state)
  {
    Debug.Log("Swapping : " + state);

    GameState.Fighter.Sponsors.Swap(state);
    GetNewSponsor(false);

    MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
    Show(TransitionDirection.Forward, delegate
    {
      MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
    });
  }

  void GetNewSponsor(bool fresh)
  {
    if (GameState.Fighter.Sponsors.AllowMore)
    {
      var sponsor = Singleton<Data>.Instance.Sponsor.GetNewSponsor();
      if (sponsor != null)
      {
        Debug.Log("Got " + sponsor.Id);
        GameState.Fighter.Sponsors.Add(sponsor, fresh);
      }
      else
      {
        Debug.Log("No Sponsors");
      }
    }
  }
}
