/*
 * Holds the leaderboard reward zones as a ScriptableObject. Zones are found either by id or by
 * which score range contains a value. Their reward ids are resolved into Reward objects through
 * LinkRewards.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class LeaderboardData : ScriptableObject {

    [SerializeField]
    private List<RewardZone> m_Zones;

    #region Public Methods

    public RewardZone GetZone (string id) {
        return m_Zones.FindById(id);
    }

    /// <summary>
    /// Both bounds are inclusive and the first match in list order wins. With zones 1–10 and 11–50,
    /// a value of 10 picks the first zone, 11 picks the second, and 51 returns null.
    /// </summary>
    public RewardZone GetZone (int current) {

        for (int i = 0; i < m_Zones.Count; i++) {

            if (current >= m_Zones[i].Min && current <= m_Zones[i].Max) {
                return m_Zones[i];
            }
        }

        return null;
    }

    #endregion

    #region Editor Public Methods

    public void LinkRewards (List<Reward> rewards) {

        m_Zones.ForEach(obj => obj.AssignRewards(rewards));
    }

    #endregion
}
