/*
 * Creates a cooldown through TimerManager each time Space is pressed and lists the active ones
 * with their remaining time. When a cooldown completes it is removed, and a first-stage cooldown
 * spawns a follow-up whose id ends in "-Cooldown".
 */
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

public class TimerTest : MonoBehaviour
{
    private List<Cooldown> m_Cooldowns = null;

	private void Awake()
    {
        m_Cooldowns = new List<Cooldown>();
	}

	private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // The name uses the current count, so ids can repeat after cooldowns are removed.
            CreateCooldown("test" + (m_Cooldowns.Count + 1));
        }
	}

    private void CreateCooldown(string id)
    {
        Cooldown c = new Cooldown(id, 0.0027777777777778, CooldownType.League);
        m_Cooldowns.Add(c);
        TimerManager.Instance.AddNew(c, OnCooldownComplete);
    }

    private void OnCooldownComplete(Cooldown cd)
    {
        Debug.Log("Timer " + cd.Id + " is Complete");
        m_Cooldowns.Remove(cd);

        // test1 spawns test1-Cooldown, and that suffix stops the chain at two timers.
        if (!cd.Id.Contains("-Cooldown"))
        {
            CreateCooldown(cd.Id + "-Cooldown");
        }
    }

    private void OnGUI()
    {
        GUILayout.BeginHorizontal();
        for (int i = 0; i < m_Cooldowns.Count; i++)
        {
            GUILayout.BeginVertical();
            GUILayout.Box(m_Cooldowns[i].Id);
            GUILayout.Box(m_Cooldowns[i].Expire.TimeRemaining().ToString("high"));
            GUILayout.EndVertical();
        }
        GUILayout.EndHorizontal();
    }
}
