/*
 * Holds a tournament list handed in through SetTournaments and refills that same list from Kimura,
 * so every panel given the one list object sees each refresh.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class RankingsPanel : HudPanel
	{
        protected List<Tournament> m_Tournaments;

        public void SetTournaments(List<Tournament> tournaments)
        {
            m_Tournaments = tournaments;
        }

        protected void GetTournaments(System.Action callback)
        {
            // Load the current tournament again
            Kimura kimura = MonoSingleton<Kimura>.Instance;
            // The list is cleared and refilled in place rather than replaced, which keeps it
            // shared with the other holders; the callback is also passed as the second argument.
            kimura.GetTournaments
            (
                (tournaments) =>
                {
                    // Store prised tournament
                    m_Tournaments.Clear();
                    m_Tournaments.AddRange(tournaments);

                    // Report success
                    callback.AttemptInvoke();
                },

                callback
            );
        }
	}
}
