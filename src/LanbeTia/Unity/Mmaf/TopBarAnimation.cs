/*
 * Rules that decide whether the top bar animates when switching HUDs. Each rule names a target HUD
 * type and a list of other types. Inclusive rules match only when the other name is in the list,
 * exclusive rules only when it is not, and an empty list matches any other name. An entrance
 * compares the current HUD with the target, and an exit swaps the two names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanbeTia.Unity.Mmaf {
    public abstract class TopBarAnimation {
        protected List<Type> m_Previous;
        protected Type m_Target;
        protected bool m_Inclusive;

        public abstract bool Matches(string current, string other);

        public TopBarAnimation(Type target, bool inclusive, params Type[] previous) {
            m_Previous = previous.ToList();
            m_Target = target;
            m_Inclusive = inclusive;
        }

        /// <summary>
        /// Examples: FighterManagementHud animates unless the other HUD is FighterPresetHud;
        /// FighterCreationHud always matches; the TutorialGymHud exit matches when the other HUD is
        /// TutorialGymHud and the current one is CombatHud.
        /// </summary>
        public static List<TopBarAnimation> GetMap() {
            return new List<TopBarAnimation>() {
                new TopBarEntrance(typeof(FighterManagementHud), false, typeof(FighterPresetHud)),
                new TopBarEntrance(typeof(FighterPresetHud), true, typeof(FighterCreationHud)),
                new TopBarEntrance(typeof(FighterCreationHud), true),
                new TopBarEntrance(typeof(TutorialFighterCreationHud), true),

                new TopBarEntrance(typeof(GymHud), true, typeof(TitleHud), typeof(FighterManagementHud), typeof(FighterCreationHud), typeof(DailyLeaderboardHud)),

                new TopBarExit(typeof(TutorialGymHud), true, typeof(CombatHud)),

                new TopBarExit(typeof(LobbyVersusHud), true),
                new TopBarExit(typeof(FriendVersusHud), true),
            };
        }

        protected bool IsMatch(string target, string destination) {
            if (m_Target.Name != target) {
                return false;
            }

            // With no listed types, the inclusive flag has no effect and a target match alone is
            // enough.
            if (m_Previous.Count > 0) {
                var match = m_Previous.Exists(t => t.Name == destination);
                // match == m_Inclusive gives true for listed names when inclusive and for unlisted
                // names when exclusive.
                return match == m_Inclusive;
            }

            return true;
        }

        private class TopBarEntrance : TopBarAnimation {
            public TopBarEntrance(Type target, bool inclusive, params Type[] previous) : base(target, inclusive, previous) { }

            public override bool Matches(string current, string other) {
                return IsMatch(current, other);
            }
        }

        private class TopBarExit : TopBarAnimation {
            public TopBarExit(Type target, bool inclusive, params Type[] previous) : base(target, inclusive, previous) { }

            public override bool Matches(string current, string other) {
                // Swapping the arguments compares the other HUD with the target and looks up the
                // current HUD in the list.
                return IsMatch(other, current);
            }
        }
    }
}
