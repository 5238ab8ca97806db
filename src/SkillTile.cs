/*
 * A grid tile for a skill. Its icon loads asynchronously by skill id through the move's image
 * loader, with a spinner shown until the sprite arrives.
 */
using UnityEngine;

public class SkillTile : IconTile<Skill>
{
  protected override string ImgIconPath { get { return "Icon/ImgIcon"; } }

  protected override void Awake()
  {
    base.Awake();
    // Gives the base tile its locked overlay so SkillTilePanel can toggle it.
    m_LockedObj = m_Transform.FindGameObject("Locked");
  }

  protected override void PopulateWith(Skill data)
  {
    ResetSpinner();
    m_ImgIcon.LoadAndApplyIcon(data.Id, new SpriteLoader(data.Move.LoadImage), delegate
    {
      m_ImgSpinner.SetActive(false);
      // Native size is applied after the sprite loads, since the size depends on the loaded image.
      m_ImgIcon.SetNativeSize();
    });
  }
}
