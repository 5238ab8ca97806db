/*
 * Shows one fighter's avatar picture, level, nickname and experience bar, and keeps the picture in
 * step with mugshot captures. Awake finds the child widgets by path. Initialise fills them from a
 * profile and then requests the current mugshot. While the panel is enabled, every
 * Screenshotter.MugshotReady event reloads the sprite the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class FighterAvatarPanel : HudPanel
{
    // ----------------------------------------
    // Fields
    // ----------------------------------------

    // Private
    private LevelBar m_LevelBar;

    private Image m_ImgAvatar;

    private Text m_TxtNickname;
    private Text m_TxtLevel;

    // ----------------------------------------
    // Unity Methods
    // ----------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_LevelBar = GetComponentInChildren<LevelBar>();
        m_ImgAvatar = m_Transform.FindComponent<Image>("Avatar/ImgBg");
        m_TxtLevel = m_Transform.FindComponent<Text>("Avatar/Label/Txt");
        m_TxtNickname = m_Transform.FindComponent<Text>("TxtNickname");
    }

    private void OnEnable()
    {
        // Subscribing here and removing in OnDisable means a hidden panel gets no mugshot updates
        // and is not held by the static event.
        Screenshotter.MugshotReady += OnLoadNewScreenshot;
    }

    private void OnDisable()
    {
        Screenshotter.MugshotReady -= OnLoadNewScreenshot;
    }

    // ----------------------------------------
    // Methods
    // ----------------------------------------

    public void Initialise(FighterProfile profile)
    {
        // Calculations
        var info = Data.Instance.Fighter.GetLevelInfo(profile.State.Level + 1);

        // Populate
        m_LevelBar.InitialiseExp(profile.State.Exp, info);
        m_TxtLevel.text = profile.State.Level.ToString(2);
        m_TxtNickname.text = profile.Name;

        // Called with no id so the picture loads straight away, rather than only when the next
        // capture finishes.
        OnLoadNewScreenshot();
    }

    private void OnLoadNewScreenshot(string fighterId = null)
    {
        // The sprite is assigned inside the callback, so the image may change after Initialise has
        // already returned.
        Screenshotter.Instance.LoadMugshot(delegate(Sprite sprite) {
            m_ImgAvatar.sprite = sprite;
        });
    }
}
