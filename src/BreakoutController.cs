/*
 * Breakout environment that swaps the sponsor texture on a set of cage pads and rotates creation
 * paths and fighter roots in 45-degree steps. Awake collects the pad renderers and keeps the first
 * pad's texture as the default, which screen switches and resets put back.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class BreakoutController : EnvironmentController
{
  private List<Renderer> m_Pads;
  private Texture m_OriginalPad;

  protected override void Awake()
  {
    base.Awake();

    m_Pads = new List<Renderer>();
    Transform cage = m_ModelRoot.FindChild("breakout2/CageFrame");
    // Expects children named Cage1 to CageN under the cage frame, one pad each; with no children,
    // m_Pads[0] below throws.
    for (int i = 0; i < cage.childCount; i++)
    {
      string cageNumber = (i + 1).ToString();
      string path = string.Format("Cage{0}/Cage_Pad_Sponsor", cageNumber);
      Renderer pad = cage.FindComponent<Renderer>(path);
      m_Pads.Add(pad);
    }
    m_OriginalPad = m_Pads[0].material.mainTexture;
  }

  public override void OnSwitchScreen()
  {
    base.OnSwitchScreen();
    ResetAllPads();
  }

  public void SetPadAsTeam(int padIndex, Team team, Action callback)
  {
    // Runs before the new team image load, which is then started with this controller as its host.
    Assets.StopLoadingByHost(this);

    team.LoadCagePadImage(this, tex =>
    {
      SetPadTexture(padIndex, tex);
      callback.AttemptInvoke();
    });
  }

  public void ResetPad(int padIndex)
  {
    SetPadTexture(padIndex, m_OriginalPad);
  }

  public void ResetAllPads()
  {
    for (int i = 0; i < m_Pads.Count; i++)
    {
      SetPadTexture(i, m_OriginalPad);
    }
  }

  public void RotateCreationByIndex(int index)
  {
    // Each index step adds 45 degrees of yaw, so index 2 gives 90 degrees.
    Quaternion rotation = Quaternion.Euler(0, index * 45, 0);

    string hudName = typeof(FighterManagementHud).Name;
    string presetName = typeof(FighterPresetHud).Name;
    string editorName = typeof(FighterCreationHud).Name;

    // Path keys join two HUD type names with a dash, e.g. FighterManagementHud-FighterPresetHud.
    Paths[hudName + "-" + presetName].transform.rotation = rotation;
    Paths[presetName + "-" + editorName].transform.rotation = rotation;
    FindFighters(presetName).Rotation = rotation;
    FindFighters(editorName).Rotation = rotation; 
  }

  public void PlayNextFighter(int index, TransitionDirection direction, Action callback)
  {
    // Forward moves use the previous index's angle, so forward with index 3 turns the path to 90
    // degrees.
    if (direction == TransitionDirection.Forward)
    {
      index--;
    }

    var directions = GetDirection(direction);
    string path = "NextFighter";
    SplinePath spline = MonoSingleton<SceneManager>.Instance.Environment.Paths[path];
    spline.transform.rotation = Quaternion.Euler(0, index * 45, 0);
    MonoSingleton<CameraMan>.Instance.PlayPath(spline, directions.A, directions.B, callback);
  }

  void SetPadTexture(int index, Texture tex)
  {
    m_Pads[index.Clamp(m_Pads)].material.mainTexture = tex;
  }

  /// <summary>
  /// Backward yields (1, 0) and any other direction (0, 1), passed to PlayPath as its two path
  /// values.
  /// </summary>
  static Tuple<float, float> GetDirection(TransitionDirection direction)
  {
    if (direction == TransitionDirection.Backward)
    {
      return Tuple.Create(1f, 0f);
    }
    else
    {
      return Tuple.Create(0f, 1f);
    }
  }
}
