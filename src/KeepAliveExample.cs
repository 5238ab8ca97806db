using System.Collections;
using UnityEngine;

public class KeepAliveExample : MonoBehaviour
{
	//	Start is called before the first frame update in Unity
	void Start ()
	{
		// Restart calls this again, starting a further coroutine alongside any still running.
		StartCoroutine (TestKeepAlive ());
	}

	void OnGUI ()
	{
		if (GUILayout.Button ("Restart"))
		{
			Start ();
		}
	}

	//	----------------------------------------------

	private IEnumerator TestKeepAlive ()
	{
		//	Repeat the same GET request 3 times.
		for (int i = 0; i < 3; i++)
		{
			//	Begin the request.
			HTTP.Request r = new HTTP.Request ("GET", "http://google.com/");
			// Yielding on Send waits for completion before exception or response is read.
			yield return r.Send ();

			//	Check for errors
			if (r.exception == null)
			{
				Debug.Log (r.response.status);
			}
			else
			{
				Debug.LogError (r.exception);
			}

			//	Wait a second before the next request
			yield return new WaitForSeconds (1f);
		}
	}
}
