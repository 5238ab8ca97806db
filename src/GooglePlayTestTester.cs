/*
 * Tests Google Play Games sign-in with a two-state panel. Awake configures and activates the
 * platform, and Start checks on the game thread whether a user is already authenticated. OnGUI
 * shows either a sign-in or a sign-out button according to m_SignedIn, which the callbacks update.
 * A successful sign-in collects the user's profile fields into m_SomeText and starts a coroutine
 * that downloads the avatar into m_Picture; both are drawn below the button each frame.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayTestTester : MonoBehaviour {
	private string m_SomeText;
	private Texture2D m_Picture;
	private bool m_SignedIn = false;

	private void Awake() {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		// recommended for debugging:
		PlayGamesPlatform.DebugLogEnabled = true;
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();
	}

	// Use this for initialization
	void Start () {
		m_SignedIn = false;

		GooglePlayGames.OurUtils.PlayGamesHelperObject.RunOnGameThread(
			() => {
				// The cast assumes activation replaced Social.localUser; a missing or unauthenticated
				// user leaves the panel showing the sign-in button.
				PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
				Debug.Log("User = " + user);
				if(user != null && user.authenticated) {
					m_SignedIn = true;
				}
			}
		);
	}

	void OnGUI() {
		if(!m_SignedIn) {
			// Sign in Button
			if(GUILayout.Button("Signin", GUILayout.Width(300), GUILayout.Height(300))) {
				Social.localUser.Authenticate(
					(bool success) => {
						// The flag follows the result, so a failed attempt keeps the sign-in
						// button visible.
						m_SignedIn = success;
						m_SomeText = "Success : " + success + "\n";
						if(success) {
							// The profile fields are read, and the download coroutine started,
							// inside the game-thread callback.
							GooglePlayGames.OurUtils.PlayGamesHelperObject.RunOnGameThread(
								() => {
									PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
									m_SomeText += ("Access Token : " + user.accessToken + "\n");
									m_SomeText += ("Email : " + user.Email + "\n");
									m_SomeText += ("Id : " + user.id + "\n");
									m_SomeText += ("state : " + user.state + "\n");
									m_SomeText += ("underage : " + user.underage + "\n");
									m_SomeText += ("username : " + user.userName + "\n");
									string url = user.AvatarURL;
									m_SomeText += ("avatar : " + url + "\n");
									m_SomeText += ("authenticated : " + user.authenticated + "\n");
									m_SomeText += ("end of test");
									StartCoroutine(GetImage(url));
								}
							);
						}

						Debug.Log(m_SomeText);
					}
				);
			}
		} else {
			// Sigin out button
			if(GUILayout.Button("Sign out", GUILayout.Width(300), GUILayout.Height(300))) {
				// The flag is cleared first so the next frame draws the sign-in button again.
				m_SignedIn = false;
				PlayGamesPlatform.Instance.SignOut();
				m_SomeText = "Signed Out\n";
			}
		}

		GUILayout.Box(m_SomeText, GUILayout.Width(1000), GUILayout.Height(300));
		GUILayout.Box(m_Picture);
	}

	/// <summary>
	/// Yields until the request finishes, then stores the downloaded texture for the box drawn in
	/// OnGUI.
	/// </summary>
	private IEnumerator GetImage(string url) {
		WWW www = new WWW(url);
		yield return www;

		m_Picture = www.texture;
	}
}
