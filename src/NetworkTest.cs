/*
 * Server test panel. A column of buttons on the left sends account and fighter requests, and the
 * right column shows the device, user and network account fields from GameState. Each button calls
 * OnStart, which resets and starts a timer; Update adds frame time to it and writes it into the
 * TxtTimer label. The request's callback calls OnStop or OnFail to halt the timer, so the label
 * shows how long the last request took. GameState is initialised in Start, before the first OnGUI
 * frame reads from it.
 */
using System.Linq;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

public class NetworkTest : MonoBehaviour {
    private Text m_TxtTimer;
    private bool m_Count;
    private float m_Timer;

    private void Awake() {
        // Requires a scene object named TxtTimer with a Text component; the label stays hidden
        // until the first timed request.
        m_TxtTimer = GameObject.Find("TxtTimer").GetComponent<Text>();
        m_TxtTimer.SetActive(false);

        m_Count = false;
    }

    private void Start() {
        GameState.Instance.Initialise();
    }

    private void Update() {
        if (m_Count) {
            // Time.deltaTime is in seconds, so after 30 frames at 60 fps the label reads 0.5.
            m_Timer += Time.deltaTime;
            m_TxtTimer.SetActive(true);
            m_TxtTimer.text = m_Timer.ToString();
        }
    }

    private string m_Email = string.Empty;
    private string m_Password = string.Empty;

    /// <summary>
    /// Shared by every button, giving each a 100 by 50 layout.
    /// </summary>
    private static GUILayoutOption Width = GUILayout.Width(100);
    private static GUILayoutOption Height = GUILayout.Height(50);
	private void OnGUI() {
        GUILayout.BeginHorizontal();

        DrawButtons();
        GUILayout.Space(10);
        DrawUser();

        GUILayout.EndHorizontal();
	}

	private void DrawButtons() {
		GUILayout.BeginVertical();
		if(GUILayout.Button("Check Server", Width, Height)) {
            OnStart();
			// The success result is ignored. Both outcomes stop the timer, and a failure also logs
			// Failed CHECK on server.
			Server.Instance.CheckServer( (_) => { OnStop();}, 
			    () => { OnFail("CHECK"); });
		}

        GUILayout.Space(10);

        // Sign-up and account buttons are mutually exclusive, selected by the account state.
        if (GameState.User.Network.State == AccountState.None) {
			if(GUILayout.Button("Sign Up User", Width, Height)) {
                OnStart();
			}
        }

        if (GameState.User.Network.State != AccountState.None) {
			if(GUILayout.Button("First Login", Width, Height)) {
                OnStart();
            }

            if (GUILayout.Button("Get User", Width, Height)) {
                OnStart();
                // OnStop is passed as both the success and the failure callback.
                Kimura.Instance.GetUserSelf(OnStop, OnStop);
            }

			if(GUILayout.Button("Save User", Width, Height)) {
                OnStart();
				GameState.SaveToServer(OnStop);
			}

            if (GUILayout.Button("# Create Fighter #", Width, Height)) {
                OnStart();
                // The new fighter is built from a random preset and added locally before the whole
                // state is saved.
                GameState.User.AddFighter(new FighterProfile(Data.Instance.Fighter.PresetFighters.GetRandom()));
                GameState.SaveToServer(() => {
                    Debug.Log("Added Fighter callback");
                    OnStop();
                });
            }

			if(GUILayout.Button("Delete Fighter", Width, Height)) {
                OnStart();
                // Last throws when the user has no fighters, so this needs at least one.
                var fighter = GameState.User.Fighters.Last();
                GameState.User.RemoveFighter(fighter.Id);
                GameState.SaveToServer(OnStop);
			}
	
			GUILayout.Space(10);
			m_Email = GUILayout.TextField(m_Email, Width);
			m_Password = GUILayout.TextField(m_Password, Width);
            if (GUILayout.Button("Register", Width, Height)) {
                OnStart();
            }

			if(GUILayout.Button("Login", Width, Height)) {
                OnStart();
            }
        }

		GUILayout.EndVertical();
	}

	private void DrawUser() {
		GUILayout.BeginVertical();
		DrawPair("Device ID", Device.UnityId);
		DrawPair("User ID", GameState.User.Id);
		DrawPair("Email", GameState.User.Email);
		DrawPair("Username", GameState.User.Name);
        GUILayout.Space(10);
		DrawPair("Signed Up", (GameState.User.Network.State != AccountState.None).ToString());
        GUILayout.Space(10);
		DrawPair("Access Token", GameState.User.Network.AccessToken);
		DrawPair("Account State", GameState.User.Network.State.ToString());
		GUILayout.EndVertical();
	}

	#region Utilities
	private void DrawPair(string title, string value) {
        GUILayoutOption width = GUILayout.Width(100);
		GUILayoutOption height = GUILayout.Height(30);
		GUILayout.BeginHorizontal ();
		GUILayout.Box (title, width, height);
		GUILayout.Label (value);
		GUILayout.EndHorizontal ();
	}

    private void OnStart() {
        m_Count = true;
        m_Timer = 0f;
    }

    private void OnStop() { 
        m_Count = false;
        m_Timer = 0f;
    }

    private void OnFail(string area) {
        Debug.Log("Failed " + area + " on server");
        OnStop();
    }
	#endregion
}
