/*
 * Team tile that loads the large team icon, resetting the spinner first and hiding it from the
 * load callback.
 */
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class TeamIconPanel : TilePanel<TeamIconTile> { }

public class TeamIconTile : IconTile<Team>
{
    protected override void PopulateWith(Team data)
    {
        ResetSpinner();
        m_ImgIcon.LoadAndApplyIcon(data.SpriteId, data.LoadLargeImage, () => m_ImgSpinner.SetActive(false));
    }
}
