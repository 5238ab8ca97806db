/*
 * Builds a scene name from an arena type as "Arena" + the type's name + "Environment".
 */
using LanbeTia.Unity.Mmaf;

namespace Environments {
    public static class Arena {
        public const string BaseScene = "Arena";

        public static string SceneName(ArenaType type) {
            return BaseScene + type.ToString() + "Environment";
        }
    }
}
