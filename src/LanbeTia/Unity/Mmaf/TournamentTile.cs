/*
 * A selectable tile for one tournament: populating it hands the tournament to its child timer, and
 * selecting it also toggles the tile's effects.
 */
namespace LanbeTia.Unity.Mmaf
{
	public class TournamentTile : Tile<Tournament>
	{
		private TournamentTimer m_Timer;

		protected override void Awaken()
		{
			base.Awaken();

			// Load components
			m_Timer = m_Transform.FindComponent<TournamentTimer>("Timer");
		}

		protected override void PopulateWith(Tournament data)
		{
			// Initialise timer
			m_Timer.Initialise(data);
		}

		public override void ToggleSelected(bool state)
		{
			base.ToggleSelected(state);

			ToggleFx(state);
		}
	}
}
