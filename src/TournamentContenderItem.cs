/*
 * Displays one tournament contender's level, styles and name, with different colours, background
 * and glow when the contender is the player. A semi-transparent overlay marks a loser at alpha 0.6
 * or an empty slot at alpha 0.8. Initialise hides the overlay and records the contender, while
 * Clear blanks the text and reverts to standard styling.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class TournamentContenderItem : MonoBehaviour
{
    [SerializeField] private Color m_StyleColourStandard;
    [SerializeField] private Color m_NameColourStandard;
    [SerializeField] private Color m_StyleColourPlayer;
    [SerializeField] private Color m_NameColourPlayer;
    [SerializeField] private Sprite m_BgStandard;
    [SerializeField] private Sprite m_BgPlayer;

    private GameObject m_PlayerGlow;
    private GameObject m_HexGrid;
    private Image m_ImgOverlay;
    private Image m_ImgBg;
    private Text m_TxtStyles;
    private Text m_TxtLevel;
    private Text m_TxtName;

    public FighterProfile Contender { get; private set; }

    private void Awake()
    {
        m_HexGrid = transform.FindGameObject("Profile/ImgGrid");
        m_PlayerGlow = transform.FindGameObject("ImgGlow");
        m_TxtStyles = transform.FindComponent<Text>("Profile/TxtStyles");
        m_TxtName = transform.FindComponent<Text>("Profile/TxtNickname");
        m_TxtLevel = transform.FindComponent<Text>("Lvl/Txt");
        m_ImgOverlay = transform.FindComponent<Image>("ImgOverlay");
        m_ImgBg = transform.FindComponent<Image>("Profile/ImgBg");
    }

    public void Initialise(FighterProfile contender)
    {
        // N0 formats the level with group separators and no decimals, e.g. 12345 as 12,345 in an
        // English culture.
        m_TxtLevel.text = contender.State.Level.ToString("N0");
        m_TxtStyles.text = contender.GetDisciplineStyle();
        m_TxtName.text = contender.Name;
        // Player styling uses reference equality, so only the GameState.Fighter object itself
        // counts; another FighterProfile holding the same data is styled as a standard contender.
        TogglePlayer(ReferenceEquals(contender, GameState.Fighter));

        m_ImgOverlay.SetActive(false);
        Contender = contender;
    }

    public void SetAsLoser()
    {
        m_ImgOverlay.SetActive(true);
        m_ImgOverlay.SetAlpha(0.6f);
    }

    public void Clear()
    {
        m_TxtStyles.text = string.Empty;
        m_TxtLevel.text = string.Empty;
        m_TxtName.text = string.Empty;

        m_ImgOverlay.SetActive(true);
        m_ImgOverlay.SetAlpha(0.8f);
        TogglePlayer(false);
    }

    private void TogglePlayer(bool isPlayer)
    {
        m_TxtStyles.color = isPlayer ? m_StyleColourPlayer : m_StyleColourStandard;
        m_TxtName.color = isPlayer ? m_NameColourPlayer : m_NameColourStandard;
        m_ImgBg.sprite = isPlayer ? m_BgPlayer : m_BgStandard;

        m_PlayerGlow.SetActive(isPlayer);
        // The glow and the hex grid never show together: the player gets the glow and everyone
        // else the grid.
        m_HexGrid.SetActive(!isPlayer);
    }
}
