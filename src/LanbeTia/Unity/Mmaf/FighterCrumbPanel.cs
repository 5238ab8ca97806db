/*
 * Keeps the fighter crumb tiles' mugshots current by reloading the matching tile whenever
 * Screenshotter reports a mugshot ready, listening only while enabled.
 */
namespace LanbeTia.Unity.Mmaf
{
    public class FighterCrumbPanel : TilePanel<FighterCrumbTile>
    {
        private void OnEnable()
        {
            Screenshotter.MugshotReady += OnMugshotReady;
        }

        private void OnDisable()
        {
            Screenshotter.MugshotReady -= OnMugshotReady;
        }

        protected override void OnPopulated()
        {
            base.OnPopulated();
            // After population, the width is set to the panel's MaxSize.x.
            m_Transform.SetWidth(MaxSize.x);
        }

        private void OnMugshotReady(string fighterId)
        {
            // An id with no matching tile is ignored.
            var tile = Find(fighterId);
            if (tile != null)
                tile.ReloadMugshot();
        }
    }
}
