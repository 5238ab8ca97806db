/* UnityEngine */  using UnityEngine;
/* UnityEngine.UI */   using UnityEngine.UI;

/// <summary>
/// Tile panel for ranked fighters, adding a loading indicator and a message line to the content
/// area.
/// </summary>
public class RankedFighterPanel : TilePanel<RankedFighterTile> { 

    private Transform   m_Loader;
    private Text        m_TxtMessage;

    protected override void Awake() {
        base.Awake();

        m_Loader    = m_ContentInfo.FindChild("ImgLoading");
        m_TxtMessage= m_ContentInfo.FindComponent<Text>("TxtMessage");

        ToggleMessage(string.Empty);
    }

    /// <summary>
    /// Turning the loader on also clears any message. The rotation is reset each time, and a
    /// missing loader is logged instead of thrown.
    /// </summary>
    public void ToggleLoader(bool state) {
        if (m_Loader != null) {
            m_Loader.SetActive(state);
            m_Loader.localRotation = Quaternion.identity;
        } else {
            Debug.LogError("Toggle Loader null on ranked fighter panel weirdness");
        }

        if (state) {
            ToggleMessage(string.Empty);
        }
    }

    /// <summary>
    /// An empty message hides the text object; any other text shows it.
    /// </summary>
    public void ToggleMessage(string message) {
        m_TxtMessage.SetActive(message != string.Empty);
        m_TxtMessage.text = message;
    }
}
