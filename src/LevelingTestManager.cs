/*
 * Debug panel for fighter levelling, drawn as three columns side by side: the current fighter's
 * name, level and experience, a Collect button, and a 250-pixel rewards column. While m_Collecting
 * is set, the button is replaced by a status box. Collect removes the current reward and advances
 * to the next one in m_Rewards, clearing the flag when the list runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class LevelingTestManager : MonoBehaviour {
    private bool m_Collecting;

    private List<FighterLevel> m_Rewards;
    private FighterLevel m_CurrentReward;

    private void Awake() {
        m_Collecting = false;
    }

    private void OnGUI() {
        GUILayout.BeginHorizontal();

        DrawFighter();
        GUILayout.Space(20);
        DrawButtons();
        GUILayout.Space(20);
        DrawRewards();

        GUILayout.EndHorizontal();
    }

    private void DrawFighter() {
        // Looks up the info for the level after the current one; when none is returned, the Exp
        // Required row is left out.
        var nextLevel = Data.Instance.Fighter.GetLevelInfo(GameState.Fighter.State.Level + 1);

        GUILayout.BeginVertical();
        GUILayout.Box("Fighter");
        DrawPair("Name", GameState.Fighter.Name);
        DrawPair("Level", GameState.Fighter.State.Level.ToString());
        DrawPair("Current Exp", GameState.Fighter.State.Exp.ToString());
        if (nextLevel != null) {
            DrawPair("Exp Required", nextLevel.Exp.ToString());
        }
        GUILayout.EndVertical();
    }

    private void DrawButtons() {
        GUILayout.BeginVertical();
        GUILayout.Box("Buttons");
        if (!m_Collecting) {
            if (GUILayout.Button("Collect")) {
                m_Rewards = new List<FighterLevel>();
                if (m_Rewards.Count > 0) {
                    m_CurrentReward = m_Rewards[0];
                    m_Collecting = true;
                }
            }
        } else {
            GUILayout.Box("Collecting...");
        }
        GUILayout.EndVertical();
    }

    private void DrawRewards() {
        GUILayout.BeginVertical(new GUILayoutOption[] { GUILayout.Width(250) });
        GUILayout.EndVertical();
    }

    private void Collect() {
        m_Rewards.Remove(m_CurrentReward);

        // Cleared before the check so no stale reward stays current once the list is empty.
        m_CurrentReward = null;
        if (m_Rewards.Count > 0) {
            m_CurrentReward = m_Rewards[0];
            m_Collecting = true;
        } else {
            m_Collecting = false;
        }
    }

    private void DrawPair(string title, string value) {
        GUILayoutOption titleWidth = GUILayout.Width(100);
        GUILayout.BeginHorizontal();
        GUILayout.Box(title, titleWidth);
        GUILayout.Label(value);
        GUILayout.EndHorizontal();
    }
}
