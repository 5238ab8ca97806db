/*
 * Lists leaderboard rows with each rank's reward. Show puts up the loading view, and Initialise,
 * called once data arrives, fills the rank tiles found under Content and swaps the content in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DailyLeaderboardPanel : HudPanel 
    {
        private List<MinigameRankItem> m_Tiles;

        private RectTransform m_RectLoading;
        private RectTransform m_RectContent;
        
        protected override void Awake()
        {
            base.Awake();

            m_RectLoading = m_Transform.FindRect("Loading");
            m_RectContent = m_Transform.FindRect("Content");
            m_Tiles = m_RectContent.FindComponents<MinigameRankItem>();
        }

        public override void Show(TransitionDirection direction, Action callback)
        {
            base.Show(direction, callback);
            m_RectLoading.SetActive(true);
            m_RectContent.SetActive(false);
        }

        public void Initialise(List<MinigameRankInfo> data, List<MinigamePrize> prizes)
        {
            m_Tiles.ForEach(t => t.Toggle(false));
            
            // Each filled tile is placed at the Y returned by the tile before it, so rows stack in
            // order; tiles past the data count stay hidden, e.g. 3 entries and 10 tiles leave 7
            // hidden.
            float lastY = 0;
            for (int i = 0; i < m_Tiles.Count; i++)
            {
                if (i < data.Count)
                {
                    Reward reward = FindReward(prizes, data[i].Rank); 
                    m_Tiles[i].Initialise(data[i], reward);
                    lastY = m_Tiles[i].SetPosition(lastY);
                }
                else
                    m_Tiles[i].Toggle(false);
            }
            
            m_RectLoading.SetActive(false);
            m_RectContent.SetActive(true);
        }

        private static Reward FindReward(List<MinigamePrize> prizes, int rank)
        {
            // Gives the first reward of the tier with a matching rank, or null when there is no
            // such tier, no prizes or no reward.
            MinigamePrize prize = prizes.Find(p => p.Rank == rank);
            if(prize != null && prize.Prizes.Count > 0 && prize.Prizes[0].Reward != null)
                return prize.Prizes[0].Reward;
            
            return null;
        }
    }
}
