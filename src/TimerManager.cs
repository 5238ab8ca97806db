/*
 * Polls registered cooldowns every frame while GameState.Fighter is set. For each cooldown past
 * its expiry, it records the cooldown as complete, runs that cooldown's own callback and then
 * raises HudEvent. Cooldowns are keyed by Id, with one per id.
 */
using LanbeTia.Unity.Json;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using LanbeTia.Unity.Mmaf;

public class TimerManager : MonoSingleton<TimerManager> {

    private List<ActiveCooldown> m_Active;
    private List<Cooldown> m_Complete;

    /// <summary>
    /// Starts with an empty handler so Invoke needs no null check when nothing is subscribed.
    /// </summary>
    public event Action<Cooldown> HudEvent = delegate {};

	
	protected void Awake () {
        RemoveAll();
	}

    private ActiveCooldown FindById(string id) {
        return m_Active.FindById(id);
    }

    public void AddNew(Cooldown cd, Action<Cooldown> callback) {
        if(cd == null) {
            return;
        }

        // A second cooldown with the same id replaces the first one, along with its callback.
        if(FindById(cd.Id) != null) {
            UnityEngine.Debug.Log("Overwriting " + cd.Id + " double found\n");
            Remove(cd.Id);
        }
        
        var newCd = new ActiveCooldown(cd, callback);
        m_Active.Add(newCd);
    }

    public void Remove(string id) {
        var cd = FindById(id);
        if(cd != null) {
            m_Active.Remove(cd);
        }
    }

    public void RemoveAll() {
        m_Active = new List<ActiveCooldown>();
        m_Complete = new List<Cooldown>();
    }

	public void Update () {
        if(GameState.Fighter != null) {
            for(int i = 0; i < m_Active.Count; i++) {
                var active = m_Active[i];
                if(m_Active[i].CheckComplete()) {
                    m_Complete.Add(m_Active[i].Cooldown);
                    active.InvokeAction();
                    HudEvent.Invoke(active.Cooldown);
                }
            }
        }
    }

}
