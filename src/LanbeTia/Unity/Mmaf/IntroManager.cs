using LanbeTia.Unity.Bundles;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Configures the character animations, sounds and camera for the introduction
	/// sequence. The Skip button is accessed from here.
	/// </summary>
	public class IntroManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_Nickname;

		private CombatFighterManager m_Characters;
		private CombatTypeHandler m_TypeHandler;

		private Transform m_SkipButton;

		// Called when the script instance is being loaded
		private void Awake()
		{
			m_Characters = Singleton<CombatInfo>.Instance.Director.Controller;
			m_TypeHandler = transform.GetComponent<CombatTypeHandler>();

			// The skip button is in the prefab anyway
			m_SkipButton = transform.FindChild("BtnSkipBruce");
			ToggleSkip(false);
		}

		//---------------------------------------------------------------------
		// start is called just before any of the update methods is called the first time.
		private void Start()
		{
			// Start Introduction Process
			m_Characters.SetActive(true);
			Singleton<CombatInfo>.Instance.Director.ScreenInitialise();
			// MatchIntro runs the full sequence; StartMatch is also passed to BeginIntro.
			Singleton<CombatInfo>.Instance.Director.BeginIntro(MatchIntro, StartMatch);
		}

		//---------------------------------------------------------------------
		// The match overview needs to be hidden during intros since it can't be tweened/unity animated
		private void HideOverview()
		{
			// The name of the class used for a tag
			var tag = typeof(CombatOverviewHud).Name;
			// Search for the FighterHolder, if it is not null then toggle active
			FighterHolder fighters = MonoSingleton<SceneController>.Instance.Environment.FindFighters(tag);
			if (fighters != null)
			{
				fighters.ToggleActive(false);
			}
		}

		//---------------------------------------------------------------------
		private void MatchIntro()
		{
			// Semi-ready for the intro
			ToggleSkip(true);

			// Toggle the stuff we don't need
			m_Characters.ToggleReferee(false);
			m_Characters.ToggleJoe(true);

			// Turn on extra camera
			FighterHolder cameramen = MonoSingleton<SceneController>.Instance.Environment.FindFighters("Cameramen");
			if (cameramen != null)
			{
				cameramen.ToggleActive(true);
			}

			// Do first bit
			JoeIntro();
		}

		//---------------------------------------------------------------------
		private void JoeIntro()
		{
			m_Characters.Joe.Intro();
			PrefabSingleton<VoiceManager>.Instance.JoeIntro(() => { });
			// Chain of camera paths: JoeIntro1 leads to JoeIntro2, then Blue, Red, RingGirl,
			// TauntBlue, TauntRed and finally StartMatch.
			MonoSingleton<CameraMan>.Instance.PlayPath(
				"JoeIntro1", 
				0,
				0.7f, 
				()=>{MonoSingleton<CameraMan>.Instance.PlayPath("JoeIntro2", 0, 1, Blue);});
			HideOverview();
		}

		//---------------------------------------------------------------------
		private void Blue()
		{
			var profile = Singleton<CombatInfo>.Instance.Match.Player.Profile;

			// Compile together their list of disciplines
			var disciplines = profile.GetDisciplineStyles();
			var speciality = disciplines.Extract(s => s.ToString().ToLower());

			var nickname = profile.Nickname.CurrentId;

			// If they don't have one just let the ai pick one
			if(string.IsNullOrEmpty(nickname))
			{
				// An empty nickname falls back to a fixed stock nickname id, so ShowNickname
				// always has an id to look up.
				nickname = "nn543";
			}

			PrefabSingleton<VoiceManager>.Instance.BlueCorner(speciality, nickname, () => { ShowNickname(nickname); });
			// Red is started by the end of the camera path, not by the voice line, so the voice
			// can still be playing when Red begins.
			MonoSingleton<CameraMan>.Instance.PlayPath("BlueCornerIntro", 0, 0.7f, Red);

			// Small delay between michael idle and his normal idle
			this.WaitFor(1f, m_Characters.CageIdleMisc);
		}

		//---------------------------------------------------------------------
		private void Red()
		{
			MonoSingleton<CameraMan>.Instance.PlayPath("IntroducingOp", 0);
			// The red corner camera and voice wait until the red corner intro line finishes.
			PrefabSingleton<VoiceManager>.Instance.RedCornerIntro(() =>
			{
				var profile = Singleton<CombatInfo>.Instance.Match.Opponent.Profile;

				// Compile together their list of disciplines
				var disciplines = profile.GetDisciplineStyles();
				var speciality = disciplines.Extract(s => s.ToString().ToLower());

				var nickname = profile.Nickname.CurrentId;

				// If they don't have one just let the ai pick one
				if(string.IsNullOrEmpty(nickname))
				{
					nickname = "nn543";
				}

				PrefabSingleton<VoiceManager>.Instance.RedCorner(speciality, nickname, () => { ShowNickname(nickname); });
				MonoSingleton<CameraMan>.Instance.PlayPath("RedCornerIntro", 0, 0.7f, () => {  
					m_Characters.RingGirl.SetActive(true);
					RingGirl();
				});

				// Small delay between michael idle and his normal idle
				this.WaitFor(1f, m_Characters.CageIdleMisc);
			});

		}

		//---------------------------------------------------------------------
		private void ShowNickname(string id)
		{
			// Pop it out
			AnimationPlayer animationText = Utilities.Clone<AnimationPlayer>(m_Nickname);
			// Passing false keeps the clone's local layout rather than its world position when it
			// is parented.
			animationText.GetRect().SetParent(transform, false);

			// Set the text to the correct nickname text
			Text nickname = animationText.transform.FindComponent<Text>("Txt");
			string text = Singleton<Data>.Instance.Stock.GetNickname(id).Name;
			nickname.text = text;
			
			// Play animation
			animationText.Play("Play", () => { Destroy(animationText.gameObject); });
		}

		//---------------------------------------------------------------------
		private void RingGirl()
		{
			// TauntBlue runs only after both the ring girl voice line and her camera path have
			// called Increment.
			Task ringGirlIntro = new Task(2, TauntBlue);

			// wait for the ring girl to get into position
			this.WaitFor(1f, () => { PrefabSingleton<VoiceManager>.Instance.RingGirl(m_Characters.RingGirl.RingGirlName, ringGirlIntro.Increment); });
			MonoSingleton<CameraMan>.Instance.PlayPath("RingGirl", 0, 0.7f, ringGirlIntro.Increment);
		}

		//---------------------------------------------------------------------
		private void TauntBlue()
		{
			PrefabSingleton<VoiceManager>.Instance.Taunt();
			MonoSingleton<CameraMan>.Instance.PlayPath("TauntBlue", 0, 1, TauntRed);
		}

		//---------------------------------------------------------------------
		private void TauntRed()
		{
			m_Characters.RingGirl.SetActive(false);
			MonoSingleton<CameraMan>.Instance.PlayPath("TauntRed", 0, 1, StartMatch);
		}

		//---------------------------------------------------------------------
		private void StartMatch()
		{
			// Guards against starting twice, for example when Skip and the end of the intro both
			// reach StartMatch.
			if(Singleton<CombatInfo>.Instance.Match == null || Singleton<CombatInfo>.Instance.Match.Rounds.Count == 0)
			{
				HideOverview();

				//Michael is no longer visible, so will run off screen loop instead
				if(m_Characters.Referee != null)
				{
					m_Characters.Referee.SnapToStart();
				}

				m_Characters.ToggleJoe(false);
				PrefabSingleton<VoiceManager>.Instance.CleanUp();

				// Not needed on main combat
				ToggleSkip(false);

				// Start the actual game
				Singleton<CombatInfo>.Instance.Director.RefereeStart(() => {
					// Combat type setup is deferred until the referee start sequence completes.
					m_TypeHandler.Initialise(m_Characters);
				});
			}
			else
			{
				Debug.LogError("STARTING NEW MATCH WHEN YOU SHOULDN'T!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			}
		}

		//---------------------------------------------------------------------
		//UI Callbacks
		//---------------------------------------------------------------------
		public void OnBtnSkipBruce(Interaction eventData)
		{
			ToggleSkip(false);

			// Stop any waitfor or anything
			StopAllCoroutines();

			PrefabSingleton<VoiceManager>.Instance.Stop();
			PrefabSingleton<VoiceManager>.Instance.CleanUp();
			// Joe stays visible only when the match is already over.
			m_Characters.ToggleJoe(Singleton<CombatInfo>.Instance.Match.MatchOver);
			m_Characters.HideRingGirl();

			var match = Singleton<CombatInfo>.Instance.Match;

			// If match isnt over start the match manually
			if(!match.MatchOver)
			{
				// Only a match that has not started yet is started manually; skipping at any other
				// point only stops the intro.
				if(match.TurnCount == 1 && match.Rounds.Count == 0)
				{
					StartMatch();
				}
			}
			else if(match != null && match.Type != MatchType.Sparring) //If a match is over, fire the summary mode
			{
				CombatManager manager = GetComponent<CombatManager>();
				if (manager != null)
				{
					StartCoroutine(manager.ToSummary());
				}
			}
		}

		//---------------------------------------------------------------------
		public void ToggleSkip(bool state)
		{
			m_SkipButton.SetActive(state);
		}

	}
}
