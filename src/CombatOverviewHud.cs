/*
 * Runs the pre-fight screen: on Start it dresses both fighter models, fills the profile and info
 * panels from the current match, and loads a random sponsor image. It then plays the intro voice
 * line alongside a chain of three camera paths. The intro voice's completion callback starts the
 * tale-of-the-tape stage, and that stage's voice completion leaves for the combat screen. m_OnSkip
 * holds the step the skip button jumps to, moving from ShowTaleOfTape to OnTaleShown to a no-op as
 * each stage begins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatOverviewHud : HudController
{
    private CombatProfilePanel m_ProfilePanel;
    private CombatInfoPanel    m_InfoPanel;
    private Image              m_ImgBrand;
    /// <summary>
    /// Step the skip button runs next; it is reassigned at each stage so a press jumps to the stage
    /// after the current one.
    /// </summary>
    private Action             m_OnSkip;

    /// <summary>
    /// Keys used to index m_FighterHolder in BeginScreen; the player goes to "Left" and the
    /// opponent to "Right".
    /// </summary>
    protected override List<string> FighterNames { get { return new List<string> {"Left", "Right"}; } }
    protected override bool GlutenIntolerant { get { return true; } }

    protected override void Awake()
    {
        base.Awake();

        m_ProfilePanel = GetComponentInChildren<CombatProfilePanel>();
        m_InfoPanel    = GetComponentInChildren<CombatInfoPanel>();
        m_ImgBrand     = m_Transform.FindComponent<Image>("TaleOfTapes/ImgSponsor");
    }

    protected override void Start()
    {
        base.Start();
        // BeginScreen has to run before ShowIntro so the models, panels and m_OnSkip are set
        // before the intro can be skipped.
        BeginScreen();
        ShowIntro();
    }

    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        base.BeginScreen(enableInput, callback);
        Match match = Singleton<CombatInfo>.Instance.Match;

        // Right gets the opponent's look and Left the player's, matching the argument order given
        // to both panels below.
        m_FighterHolder["Right"].SetEquipment(match.Opponent.Profile.Customisation, null);
        m_FighterHolder["Left"].SetEquipment(match.Player.Profile.Customisation, null);
        m_ProfilePanel.Initialise(match.Player.Profile, match.Opponent.Profile);
        m_InfoPanel.Initialise(match.Player.Profile, match.Opponent.Profile);
        LoadSponsorImage();

        // Skipping during the intro jumps straight to the tale of the tape.
        m_OnSkip = ShowTaleOfTape;
    }

    protected override void ToScreen(string screen, string camera, TransitionDirection direction)
    {
        // This flag is cleared on every screen change made from this HUD, before the base
        // transition runs.
        MonoSingleton<SceneManager>.Instance.DisableMenOnLoad = false;
        base.ToScreen(screen, camera, direction);
    }

    private void ShowIntro()
    {
        // ShowTaleOfTape is the voice line's completion callback, so the next stage starts when
        // the intro speech ends, independent of the camera chain below.
        PrefabSingleton<VoiceManager>.Instance.CageIntro(ShowTaleOfTape);

        // Each path's completion starts the next one: cage pan, then commentators with the Twitter
        // overlay shown, then the rules path with the overlay hidden.
        MonoSingleton<CameraMan>.Instance.PlayPath
        (
            "IntroCagePan",
            0,
            1,
            () =>
            {
                m_Animation.Play("ShowTwitter", null);

                MonoSingleton<CameraMan>.Instance.PlayPath
                (
                    "Commentators",
                    0f,
                    1f,
                    () =>
                    {
                        m_Animation.Play("HideTwitter",null);
                        MonoSingleton<CameraMan>.Instance.PlayPath
                        (
                            "CombatRules",
                            0,
                            1,
                            null
                        );
                    }
                );

            }
        );
    }

    private void ShowTaleOfTape()
    {
        // Set first so that a skip from here on ends the tale stage rather than restarting it.
        m_OnSkip = OnTaleShown;
        PrefabSingleton<VoiceManager>.Instance.CleanUp();
        
        // The tale voice and animation start one second after the camera pan begins, and
        // OnTaleShown is passed as the voice's completion callback.
        this.WaitFor(1f, () =>
            {
                PrefabSingleton<VoiceManager>.Instance.TaleOfTapes(OnTaleShown);
                m_Animation.Play("ShowTale", null);
            });

        MonoSingleton<CameraMan>.Instance.PlayPath("TaleofTapePan", 0, 1, null);
    }

    private void OnTaleShown()
    {
        // Emptied before anything else so further skip presses do nothing once the screen is
        // leaving.
        m_OnSkip = () => {};
        PrefabSingleton<VoiceManager>.Instance.StopAllCoroutines();
        PrefabSingleton<VoiceManager>.Instance.CleanUp();
        PrefabSingleton<MusicMan>.Instance.StopAllMusic();
        m_Animation.StopAnimations();
        ToScreen<CombatHud>(false, TransitionDirection.Forward);
    }

    public void OnBtnSkip(Interaction eventData)
    {
        // Coroutines on this HUD, the camera and the voice manager are halted, and voice sounds
        // stopped, so the skipped stage stops playing before m_OnSkip moves on.
        StopAllCoroutines();
        MonoSingleton<CameraMan>.Instance.StopAllCoroutines();
        PrefabSingleton<VoiceManager>.Instance.StopAllCoroutines();
        PrefabSingleton<Audio>.Instance.StopAllSounds(Audio.Type.Voice);
        m_OnSkip();
    }

    /// <summary>
    /// Server messages are ignored on this screen.
    /// </summary>
    protected override void HandleServerMessage() {}

    private void LoadSponsorImage()
    {
        // Collects the brand of each team in the game data.
        List<Brand> teamBrands = Singleton<Data>.Instance.Teams.AllTeams.Extract<Team, Brand>(t => t.Brand);

        // Values that are never chosen as the sponsor.
        List<Brand> blacklist = new List<Brand>
        {
            Brand.None,
            Brand.MmaFederation,
            Brand.BattleBalm,
            Brand.Kaobon,
            Brand.Pancrase,
            Brand.SafeJawz
        };

        List<Brand> values = Utilities.GetValues<Brand>();

        // Every team brand and every blacklisted value is taken out of the full Brand list;
        // List.Remove drops only the first occurrence and ignores values already removed.
        teamBrands.ForEach(b => values.Remove(b));
        blacklist.ForEach(b => values.Remove(b));

        // One remaining value is picked at random, and its lower-cased name is the key for both
        // the GameData image loader and the icon applied to the sponsor image.
        string random = values.GetRandom().ToString().ToLower();
        GameData data = new GameData(random, typeof(Brand));
        m_ImgBrand.LoadAndApplyIcon(random, data.LoadImage, null, "Overview", this);
        Debug.Log("Brand on Combat Overview should be: " + random + "\n");
    }
}
