/*
 * Plays the pre-fight presentation as a chain of callbacks and then hands control to the match.
 * Start gives MatchIntro and StartMatch to the director's BeginIntro. MatchIntro runs Joe's intro,
 * and voice lines, camera path completions and WaitFor delays then lead through Blue, Red,
 * RingGirl, TauntBlue and TauntRed. TauntRed's camera path ends in StartMatch. The skip button can
 * jump straight to StartMatch, and m_MatchStarted keeps the match setup to a single run, whichever
 * route reaches it first.
 */
using System;
using UnityEngine;

public class IntroManager : MonoBehaviour
{
    #region Objects and Components
    private CombatFighterManager m_Characters;
    private CombatTypeHandler m_TypeHandler;
    private Transform m_SkipButton;
    /// <summary>
    /// Set on the first StartMatch call. TauntRed and StartMatch check it so that callbacks still
    /// pending after a skip do nothing.
    /// </summary>
    private bool m_MatchStarted;
    #endregion

    #region Initialisers
    private void Awake()
    {
        m_Characters = Singleton<CombatInfo>.Instance.Director.Controller;
        m_TypeHandler = transform.GetComponent<CombatTypeHandler>();
        m_SkipButton = transform.FindChild("BtnSkipBruce");
        // Kept hidden until MatchIntro runs, and hidden again when the match starts.
        m_SkipButton.SetActive(false);
    }

    private void Start()
    {
        m_Characters.SetActive(true);
        Singleton<CombatInfo>.Instance.Director.ScreenInitialise();
        // StartMatch goes to the director as well as ending the taunt chain. The m_MatchStarted
        // guard stops a second call from repeating the setup.
        Singleton<CombatInfo>.Instance.Director.BeginIntro(MatchIntro, StartMatch);
    }
    #endregion

    #region Intros
    /// <summary>
    /// Looks up the fighter holder named after the CombatOverviewHud type and deactivates it, doing
    /// nothing if no such holder exists. Called when Joe's intro begins and again at match start.
    /// </summary>
    private void HideOverview()
    {
        string overviewName = typeof(CombatOverviewHud).Name;
        FighterHolder overview = MonoSingleton<SceneManager>.Instance.Environment.FindFighters(overviewName);
        if (overview != null)
        {
            overview.ToggleActive(false);
        }
    }

    private void MatchIntro()
    {
        m_SkipButton.SetActive(true);
        // Swaps the referee out for Joe while the presenter speaks, and enables the camera crew if
        // the environment has one.
        m_Characters.ToggleReferee(false);
        m_Characters.ToggleJoe(true);

        FighterHolder cameraMen = MonoSingleton<SceneManager>.Instance.Environment.FindFighters("Cameramen");
        if (cameraMen != null)
        {
            cameraMen.ToggleActive(true);
        }

        JoeIntro();
    }

    private void JoeIntro()
    {
        m_Characters.Joe.Intro();
        (PrefabSingleton<VoiceManager>.Instance).JoeIntro(new Action(Blue));
        // The second Joe camera path starts only when the first one completes. The finished voice
        // line, not the camera, moves the chain on to Blue.
        MonoSingleton<CameraMan>.Instance.PlayPath("JoeIntro1", 0f, 1f, delegate
        {
            MonoSingleton<CameraMan>.Instance.PlayPath("JoeIntro2", 0f, 1f, null);
        });
        HideOverview();
    }

    private void Blue()
    {
        FighterProfile profile = Singleton<CombatInfo>.Instance.Match.Player.Profile;
        var styles = profile.GetDisciplineStyles();
        // Each discipline style becomes its lowercase enum name before being passed to the voice
        // manager with the nickname id.
        var styleProfiles = styles.Extract((Discipline s) => s.ToString().ToLower());
        string nn = profile.Nickname.CurrentId;

        if (nn == null || nn == string.Empty)
        {
            // A null or empty nickname id is replaced with a fixed default id so the announcer
            // always has one to use.
            nn = "nn543";
        }

        (PrefabSingleton<VoiceManager>.Instance).BlueCorner(delegate
        {
            // When the blue-corner voice finishes, waits 2 seconds and then introduces the red
            // corner. The idle animation below starts after 1 second, while the voice is still
            // playing.
            this.WaitFor(2f, Red);
        }, styleProfiles, nn);
        MonoSingleton<CameraMan>.Instance.PlayPath("BlueCornerIntro", 0f, 1f, null);

        this.WaitFor(1f, m_Characters.CageIdleMisc);

    }

    private void Red()
    {
        MonoSingleton<CameraMan>.Instance.PlayPath("IntroducingOp", 0f, 1f, null);
        (PrefabSingleton<VoiceManager>.Instance).RedCornerIntro(delegate
        {
            var oppprofile = Singleton<CombatInfo>.Instance.Match.Opponent.Profile;
            // Always passed as false to RedCorner here.
            var timeout = false;
            var styles = oppprofile.GetDisciplineStyles();
            var styleProfiles = styles.Extract((Discipline s) => s.ToString().ToLower());
            string nn = oppprofile.Nickname.CurrentId;
            Debug.Log("Nick name : " + nn);
            if (nn == null || nn == string.Empty)
            {
                nn = "nn543";
            }

            (PrefabSingleton<VoiceManager>.Instance).RedCorner(delegate
            {
                // After the red-corner line, waits 3 seconds before bringing in the ring girl.
                this.WaitFor(3f, RingGirl);
            }, timeout, styleProfiles, nn);
            MonoSingleton<CameraMan>.Instance.PlayPath("RedCornerIntro", 0f, 1f, null);

            this.WaitFor(1f, m_Characters.CageIdleMisc);
        });
    }

    private void RingGirl()
    {
        // The ring girl is shown at once and her voice line starts 1 second later. Its completion
        // waits another second before the blue taunt.
        m_Characters.RingGirl.SetActive(true);
        this.WaitFor(1f, delegate
        {
            PrefabSingleton<VoiceManager>.Instance.RingGirl(delegate
            {
                this.WaitFor(1f, TauntBlue);
            }, "marla");
        });
        MonoSingleton<CameraMan>.Instance.PlayPath("RingGirl", 0f, 1f, null);
    }

    private void TauntBlue()
    {
        PrefabSingleton<VoiceManager>.Instance.Taunt();
        // TauntRed runs when this camera path completes.
        MonoSingleton<CameraMan>.Instance.PlayPath("TauntBlue", 0f, 1f, TauntRed);
    }

    private void TauntRed()
    {
        if (m_MatchStarted)
        {
            return;
        }
        // Hides the ring girl before the last taunt. The match starts once the TauntRed camera
        // path ends.
        m_Characters.RingGirl.SetActive(false);
        MonoSingleton<CameraMan>.Instance.PlayPath("TauntRed", 0f, 1f, StartMatch);
    }
    #endregion

    #region Handlers
    private void StartMatch()
    {
        if (m_MatchStarted)
        {
            return;
        }
        m_MatchStarted = true;
        HideOverview();
        // The referee is snapped to its start position only if one exists.
        if (m_Characters.Referee != null)
        {
            m_Characters.Referee.SnapToStart();
        }
        m_Characters.ToggleJoe(false);
        m_SkipButton.SetActive(false);

        PrefabSingleton<VoiceManager>.Instance.CleanUp();

        // The type handler receives the characters only after the director's referee start calls
        // back.
        Singleton<CombatInfo>.Instance.Director.RefereeStart(() =>
        {
            m_TypeHandler.Initialise(m_Characters);
        });
    }
    #endregion

    #region Listeners
    public void OnBtnSkipBruce(Interaction eventData)
    {
        // Stops this component's coroutines and the current voice, then clears Joe and the ring
        // girl before starting the match directly.
        StopAllCoroutines();
        PrefabSingleton<VoiceManager>.Instance.Stop();
        eventData.Button.SetActive(false);

        PrefabSingleton<VoiceManager>.Instance.CleanUp();

        m_Characters.ToggleJoe(false);

        m_Characters.HideRingGirl();

        //Start match
        StartMatch();
    }
    #endregion
}
