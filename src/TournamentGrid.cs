/*
 * Fills a tournament bracket from either the live TournamentInfo singleton or a stored
 * TournamentState. Both paths set the tournament and the round list and pass the current round
 * index to Setup. Setup initialises each round item, highlights the current round's lines and
 * shows or disables the champion slot on the last item.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class TournamentGrid : MonoBehaviour
{
    private List<TournamentRoundItem> m_RoundItems;
    private List<TournamentRound> m_Rounds;
    private Tournament m_Tournament;

    private void Awake()
    {
        m_RoundItems = transform.FindComponents<TournamentRoundItem>("Rounds");
    }

    public void Initialise()
    {
        int round = Singleton<TournamentInfo>.Instance.State.CurrentIndex;
        m_Tournament = Singleton<TournamentInfo>.Instance.Tournament;
        m_Rounds = Singleton<TournamentInfo>.Instance.Rounds;

        Setup(round);
    }

    public void Initialise(TournamentState state)
    {
        int round = state.CurrentIndex;
        m_Tournament = Data.Instance.Leagues.GetTournament(state.Id);
        m_Rounds = state.Rounds;

        Setup(round);
    }

    private void Setup(int round)
    {
        // Rounds are matched to items by index, so m_Rounds needs at least as many entries as
        // there are round items, and round must be a valid item index.
        for (int i = 0; i < m_RoundItems.Count; ++i)
        {
            m_RoundItems[i].Initialise(m_Rounds[i]);
        }

        m_RoundItems[round].HighlightCurrentLines();

        if (m_Tournament.HasChamp)
        {
            var champ = new FighterProfile(m_Tournament.Champ);
            m_RoundItems.Last().SetChampion(champ);
        }
        else
        {
            m_RoundItems.Last().DisableChampion();
        }
    }
}
