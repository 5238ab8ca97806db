/*
 * Drives a Facebook login test panel on Android. The plugin is initialised in Awake and login
 * callbacks are registered in Start. OnGUI draws one 300 by 100 button per call, so each plugin
 * operation can be triggered by hand and its result read in the log.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;

public class FBTest : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Debug.Log ("################## Init Facebook ##############");
		// Runs in Awake so the plugin is ready before Start subscribes to its events and before
		// any button can be pressed.
		FacebookAndroid.init (true);
	}

	void Start(){
		Debug.Log ("setting up callbacks");
		FacebookManager.sessionOpenedEvent += () => Debug.Log ("Login Attempting");
		FacebookManager.loginFailedEvent += error => Debug.Log ("Login Failed : " + error.message);
	}

	void OnGUI(){
		GUILayoutOption widthOption = GUILayout.Width (300f);
		GUILayoutOption heightOption = GUILayout.Height (100f);

		if (GUILayout.Button ("SessionValid", widthOption, heightOption)) {
			Debug.Log ("IS SESSION VALID : " + FacebookCombo.isSessionValid());
		}

		if (GUILayout.Button ("AccessToken", widthOption, heightOption)) {
			Debug.Log ("ACCESS TOKEN : " + FacebookCombo.getAccessToken ());
		}

		if (GUILayout.Button ("Login", widthOption, heightOption)) {
			string[] permissions = new string[]{
				"email","user_friends"
			};
			// Requests read access to email and the friend list only.
			FacebookCombo.loginWithReadPermissions(permissions);
		}

		if (GUILayout.Button ("Logout", widthOption, heightOption)) {
			FacebookCombo.logout ();
			Debug.Log ("Logged out");
		}

		if (GUILayout.Button ("GetPermission", widthOption, heightOption)) {
			List<object> permissions = FacebookCombo.getSessionPermissions ();
			Debug.Log ("Permission:");
			// Logs each granted permission on its own line.
			permissions.ForEach (p => Debug.Log(p.ToString()));
		}

		if (GUILayout.Button ("Friends", widthOption, heightOption)) {
			Facebook.instance.getFriends(
				delegate(string text, FacebookFriendsResult friends) {
					Debug.Log("Text : " + text);
					Debug.Log("Friends : " + friends.data.Count);
				}
			);
		}

		if (GUILayout.Button ("Reauthorise", widthOption, heightOption)) {
			FacebookCombo.reauthorizeWithReadPermissions ();
		}
	}
}
