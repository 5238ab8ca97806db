/*
 * Shows one side-menu entry as a tile. Awake caches the icon image and the name text, and
 * PopulateWith fills them from the given data.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class SideMenuTile : Tile<SideMenuData>
{
    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    [SerializeField]
    private SideMenuSprites m_Sprites;

    private Image m_ImgIcon;
    private Text m_TxtName;

    #endregion

    //*****************************************************************************
    // MonoBehaviour Methods
    //*****************************************************************************
    #region MonoBehaviour

    /// <summary>
    ///     [Unity] Called when script is being loaded
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Cache components
        m_ImgIcon = m_Transform.FindComponent<Image>("ImgIcon");
        m_TxtName = m_Transform.FindComponent<Text>("Txt");
    }

    #endregion

    /// <summary>
    /// Uses the fields that Awake caches, so it must run after Awake. If it runs earlier, those
    /// fields are still null.
    /// </summary>
    protected override void PopulateWith(SideMenuData data)
    {
        // The icon is looked up in the serialized sprite set by button value. The label reuses the
        // localised Name from SideMenuData.
        m_ImgIcon.sprite = m_Sprites.GetImage(data.Btn);
        m_TxtName.text = data.Name;
    }
}
