/*
 * A camera pose sampled from a path: position, look target, and the rotation facing the target
 * from the position with world up.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class PathSample {
        public Quaternion Rotation { get; private set; }
        public Vector3 Position { get; private set; }
        public Vector3 LookAt { get; private set; }

        public PathSample(Vector3 pos, Vector3 look) {
            Rotation = Quaternion.LookRotation(look - pos, Vector3.up);
            Position = pos;
            LookAt = look;
        }
    }
}
