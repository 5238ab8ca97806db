/*
 * Session node tile. It picks a small icon by session kind (gatekeeper belt, discipline, sparring
 * category or minigame), loads the large icon, sets a belt gradient background, and fills a star
 * bar with the fighter's stars out of the session's objective count. Gatekeeper tiles also show
 * which lock reasons apply. The star bar is the element hidden while locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingSessionTile : TrainingNodeTile
{
    [SerializeField]
    private DisciplineSprites m_DisciplineIcons;

    [SerializeField]
    private CategorySprites m_SparringIcons;

    [SerializeField]
    private MinigameSprites m_MinigameIcons;

    [SerializeField]
    private BeltSprites m_Gradients;

    [SerializeField]
    private Sprite m_BeltSprite;

    [SerializeField]
    private Color m_IconColour;

    private RectTransform m_LockedReasons;

    private RectTransform m_LockedLevel;

    private RectTransform m_LockedExp;

    private ProgressBar m_Stars;

    private Image m_ImgIconSmall;

    private Image m_ImgIconLarge;

    private Image m_ImgBg;

    private Text m_TxtLevel;

    private Text m_TxtName;

    /// <summary>
    /// Returns the background sprite, which is the belt gradient chosen during populate.
    /// </summary>
    public Sprite BeltSprite
    {
        get
        {
            return m_ImgBg.sprite;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_Stars = GetComponentInChildren<ProgressBar>();
        // The stars act as m_DisabledOnLocked, so the base ToggleLocked hides them on locked
        // sessions.
        m_DisabledOnLocked = m_Stars.GetRect();

        m_LockedReasons = m_Locked.FindRect("Reasons");
        m_LockedLevel = m_LockedReasons.FindRect("Level");
        m_LockedExp = m_LockedReasons.FindRect("Exp");

        m_ImgIconSmall = m_Transform.FindComponent<Image>("Title/ImgIcon");
        m_ImgIconLarge = m_Transform.FindComponent<Image>("ImgIcon");
        m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
        m_TxtName = m_Transform.FindComponent<Text>("Title/Txt");
        m_TxtLevel = m_LockedLevel.FindComponent<Text>("Txt");
    }

    protected override void PopulateWith(TrainingNode data)
    {
        base.PopulateWith(data);

        var session = data as TrainingSession;
        if (session != null)
        {
            var belt = data.Rank.Belt;

            var sparring = data as SparringSession;
            var minigame = data as MinigameSession;
            if (sparring != null)
            {
                if (sparring.IsGatekeeper)
                {
                    int level;
                    // Each reason row shows on its own, so a gatekeeper locked by both level and
                    // exp shows both rows.
                    m_LockedLevel.SetActive(sparring.IsLockedByLevel(out level));
                    m_LockedExp.SetActive(sparring.IsLockedByExp());

                    // The level text is set even when the level row is hidden.
                    m_TxtLevel.LocaliseText("training-gatekeeper-locked-level", level.ToString("N0"));

                    // Gatekeeper tiles use the next belt for the icon tint and the background; for
                    // example, a gatekeeper on belt 2 is tinted and backed as belt 3.
                    belt += 1;

                    m_ImgIconSmall.sprite = m_BeltSprite;
                    m_ImgIconSmall.color = RGB.Get(belt);
                }
                else if (sparring.Type == SparringType.Discipline)
                {
                    var discipline = data.Discipline.Type;

                    m_ImgIconSmall.sprite = m_DisciplineIcons.GetImage(discipline);
                    m_ImgIconSmall.color = m_IconColour;
                }
                else
                {
                    m_ImgIconSmall.sprite = m_SparringIcons.GetImage(sparring.Type);
                    m_ImgIconSmall.color = m_IconColour;
                }
            }
            else if (minigame != null)
            {
                m_ImgIconSmall.sprite = m_MinigameIcons.GetImage(minigame.Type);
                m_ImgIconSmall.color = m_IconColour;
            }

            // The reasons container shows only for gatekeepers. For other sessions the level and
            // exp rows keep whatever state they had, but stay hidden inside it.
            m_LockedReasons.SetActive(data.IsGatekeeper);
            m_ImgIconLarge.LoadAndApplyIcon(data.SpriteId, data.LoadImage);
            m_ImgBg.sprite = m_Gradients.GetImage(belt);

            var count = GameState.Fighter.Training.GetSessionStars(data.Id);
            // Example: 2 stars earned on a session with 3 objectives fills the bar to 2 of 3.
            m_Stars.SetMax(session.Objectives.Count);
            m_Stars.IncreaseTo(count, 0f);

            m_TxtName.text = data.Name;
        }
    }

    public void ToggleStars(bool state)
    {
        m_Stars.SetActive(state);
    }
}
