/*
 * Times ten sequential GET requests through HTTP.Request and ten through Unity's WWW against the
 * same URL, then logs the average seconds per request for each.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public class RequestBenchmark : MonoBehaviour
{
  IEnumerator Start ()
  {
    double uniwebSeconds = 0;
    double wwwSeconds = 0;

    //	Prime static variables.
    yield return new HTTP.Request ("GET", "http://www.differentmethods.com/").Send ();
    // These first requests run once, untimed, so their startup cost stays out of the averages.
    yield return new WWW ("http://www.differentmethods.com/");

    for (int i = 0; i < 10; i++)
    {
      Stopwatch clock = new Stopwatch ();
      HTTP.Request req = new HTTP.Request ("GET", "http://www.differentmethods.com/");

      clock.Start ();
      yield return req.Send ();
      clock.Stop ();

      uniwebSeconds += clock.Elapsed.TotalSeconds;
    }
    for (int i = 0; i < 10; i++)
    {
      Stopwatch clock = new Stopwatch ();
      WWW req = new WWW ("http://www.differentmethods.com/");

      clock.Start ();
      yield return req;
      clock.Stop ();

      wwwSeconds += clock.Elapsed.TotalSeconds;
    }

    // The divisor 10 matches both loop counts, so change them together.
    UnityEngine.Debug.Log ("UniWeb: " + uniwebSeconds / 10);
    UnityEngine.Debug.Log ("WWW: " + wwwSeconds / 10);
  }
}
