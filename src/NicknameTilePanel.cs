/*
 * Defines the list tile for one FighterNickname and the panel type that lists these tiles.
 * PopulateWith writes the name. When the serialized m_AllowLocked flag is set, it also marks the
 * tile locked from the data; otherwise the lock state is left unchanged. NicknameTilePanel adds
 * nothing to TilePanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class NicknameTile : Tile<FighterNickname>
{
    // ----------------------------------------
    // Fields
    // ----------------------------------------

    // Serialised
    [SerializeField]
    private bool m_AllowLocked;

    // Private
    private Text m_TxtNickname;

    // ----------------------------------------
    // Unity Methods
    // ----------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_TxtNickname = m_Transform.FindComponent<Text>("TxtNickname");
    }

    // ----------------------------------------
    // Methods
    // ----------------------------------------

    protected override void PopulateWith(FighterNickname data)
    {
        m_TxtNickname.text = data.Name;

        if (m_AllowLocked) {
            ToggleLocked(data.IsLocked());
        }
    }
}

public class NicknameTilePanel : TilePanel<NicknameTile>
{
}
