/*
 * Base for tiles that show an icon and a loading spinner, both found by child name in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class IconTile<T> : Tile<T> where T : class, IGameData
{
    protected Image m_ImgSpinner;
    protected Image m_ImgIcon;

    protected virtual string ImgIconPath
    {
        get { return "ImgIcon";  }
    }

    protected override void Awake()
    {
        // Returns early once m_Root is set, so repeated calls do not redo the base setup or the
        // lookups.
        if (m_Root != null) return;
        base.Awake();
        m_ImgSpinner = m_Transform.FindComponent<Image>("ImgSpinner");
        m_ImgIcon = m_Transform.FindComponent<Image>(ImgIconPath);
    }

    protected void ResetSpinner()
    {
        m_ImgSpinner.SetActive(true);
        m_ImgSpinner.transform.localRotation = Quaternion.identity;
    }
}
