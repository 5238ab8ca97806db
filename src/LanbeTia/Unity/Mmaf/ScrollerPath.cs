using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    /// <summary>
    /// A spline path that also collects the HotspotMarker components found under its "Hotspots"
    /// child. Each marker's child canvas is set to render through the main camera.
    /// GetClosestHotspot picks the marker whose path time is nearest a given time.
    /// </summary>
    public class ScrollerPath : SplinePath {
        public List<HotspotMarker> Hotspots { get; private set; }

        protected override void Awake() {
            base.Awake();

            Hotspots = transform.FindComponents<HotspotMarker>("Hotspots");
            for (int i = 0; i < Hotspots.Count; i++) {
                if (Hotspots[i] != null) {
                    var canvas = Hotspots[i].GetComponentInChildren<Canvas>();
                    canvas.worldCamera = CameraMan.Instance.MainCam;
                }
            }
        }

        void Start() {

        }

        /// <summary>
        /// Needs at least one hotspot. Ties go to the earliest marker because the comparison is
        /// strict. Example: times 1, 3 and 5 with current 4 give distances 3, 1 and 1, so the
        /// marker at 3 wins.
        /// </summary>
        public HotspotMarker GetClosestHotspot(float current) {
            var index = int.MinValue;
            var dist = float.MaxValue;

            for (int i = 0; i < Hotspots.Count; i++) {
                var d = Mathf.Abs(Hotspots[i].Time - current);

                if (dist > d) {
                    dist = d;
                    index = i;
                }
            }

            return Hotspots[index];
        }
    }
}
