/*
 * Unity asset that keeps a serialised list of rewards. When enabled, it turns the list into a
 * dictionary keyed by string for lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class RewardData : ScriptableObject
    {
        [SerializeField]
        private List<Reward> m_Rewards;

        private Dictionary<string, Reward> m_Dictionary;

        private void OnEnable()
        {
            m_Dictionary = m_Rewards.ConvertToDict();
        }

        public Dictionary<string, Reward> GetRewards()
        {
            return m_Dictionary;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public Reward GetReward(string id)
        {
            if (m_Dictionary.ContainsKey(id))
            {
                return m_Dictionary[id];
            }
            return null;
        }
    }
}
