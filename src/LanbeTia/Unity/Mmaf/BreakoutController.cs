/*
 * Breakout cage environment that turns a ring of eight 45-degree fighter slots as the player moves
 * between fighters, shows team sponsor images on the cage pads and cycles through a pool of
 * management-screen fighters. UpdateFighters drives it: it steps CurrentIndex, turns the named
 * camera paths and fighter roots to the new slot, takes the next pooled fighter in turn, then
 * loads the profile's pad image and equipment or clears the pad when there is no profile. Screen
 * switches hide the pool and restore every pad to the texture captured in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class BreakoutController : EnvironmentController {
        private const int Degrees = 45;

        private List<Transform> m_ManagementRoots;
        private Transform m_ManagementFighterRoot;
        private List<FighterController> m_ManagementFighters;
        private int m_NextFighterIndex;
        /// <summary>
        /// Profile ids already sent to the screenshotter, so each profile's mugshot is captured at
        /// most once for this controller's lifetime.
        /// </summary>
        private List<String> m_MugshotsTaken;
        private List<Renderer> m_Pads;
        private Texture m_OriginalPad;

        public int CurrentIndex { get; set; }

        protected override void Awake() {
            base.Awake();

            m_Pads = new List<Renderer>();
            // One pad renderer per child of the cage frame, looked up by a 1-based name, so the
            // first child maps to Cage1/Cage_Pad_Sponsor and pad list position i serves slot i.
            var padRoot = m_ModelRoot.FindChild("breakout2/CageFrame");
            for (var i = 0; i < padRoot.childCount; i++) {
                var index = (i + 1).ToString();
                var key = "Cage" + index + "/Cage_Pad_Sponsor";

                m_Pads.Add(padRoot.FindComponent<Renderer>(key));
            }

            // The first pad's texture is kept as the default that every reset restores; this needs
            // the frame to have at least one child.
            m_OriginalPad = m_Pads[0].material.mainTexture;

            var managementRootName = typeof(FighterManagementHud).Name;
            m_ManagementFighterRoot = m_FighterRoot.FindChild(managementRootName);

            // The pool root is named after the management HUD type; GetNextFighter indexes this
            // transform list and the fighter list with the same counter, so the two must stay
            // aligned.
            m_ManagementRoots = m_ManagementFighterRoot.FindComponents<Transform>();
            m_ManagementFighters = m_ManagementRoots.Extract(r => r.FindComponent<FighterController>("Man"));
            m_MugshotsTaken = new List<String>();
        }

        
        public override void OnScreenSwitched(string from, string to) {
            base.OnScreenSwitched(from, to);

            m_ManagementFighterRoot.SetActive(false);

            ResetAllPads();
        }

        public void SetCurrentTeamPad(Team team, Action callback) {
            // Pending loads hosted by this controller are stopped first. The texture lands on
            // whichever pad is current when the image arrives, since CurrentIndex is read inside
            // the callback.
            Assets.StopLoadingByHost(this);

            team.LoadCagePadImage(this, tex => {
                SetPadTexture(CurrentIndex, tex);
                callback.AttemptInvoke();
            });
        }

        public void ResetCurrentPad() {
            SetPadTexture(CurrentIndex, m_OriginalPad);
        }

        public void ResetAllPads() {
            for (var i = 0; i < m_Pads.Count; i++) {
                SetPadTexture(i, m_OriginalPad);
            }
        }

        public void PlayFighterCamera(TransitionDirection direction, Action callback) {
            var path = GetFighterCameraPath(direction);
            MonoSingleton<CameraMan>.Instance.PlayPath(path, 0, 1, callback);
        }

        public void UpdateFighters(int indexDelta, FighterProfile profile, Action callback) {
            // Slots wrap at eight: index 7 plus 1 gives 0. C# keeps the sign of the left operand,
            // so 0 minus 1 gives -1 and a rotation of -45 degrees, the same heading as slot 7.
            CurrentIndex = (CurrentIndex + indexDelta) % 8;

            var rotation = Quaternion.Euler(0, CurrentIndex * Degrees, 0);

            var daily = typeof(DailyLeaderboardHud).Name;
            var management = typeof(FighterManagementHud).Name;
            var creation = typeof(FighterCreationHud).Name;
            var preset = typeof(FighterPresetHud).Name;

            // The fighter camera paths and the screen-to-screen paths below are all turned to the
            // new slot's heading before any fighter is shown.
            SetPathRotation(rotation, "NextFighter");
            SetPathRotation(rotation, "PrevFighter");

            //Rotations
            SetPathRotation(rotation, management, daily);
            SetPathRotation(rotation, management, preset);
            SetPathRotation(rotation, preset, creation);

            //Set Rotations
            FindFighters(preset).Rotation = rotation;
            FindFighters(creation).Rotation = rotation;

            // Advancing both places the pooled fighter's root at the new heading and moves the
            // pool counter, so the next call gets the following pooled fighter.
            var fighter = GetNextFighter(true, rotation);

            if (profile != null) {
                // With a profile, the callback waits for two Increment calls: one from the pad
                // image load and one from setting the equipment.
                var task = new Task(2, callback);

                var team = profile.Team.CurrentTeam;

                SetCurrentTeamPad(team, task.Increment);

                fighter.SetEquipment(profile.Customisation, task.Increment);
                if (!m_MugshotsTaken.Contains(profile.Id)) {
                    PrefabSingleton<Screenshotter>.Instance.CaptureMugshot(profile);
                    m_MugshotsTaken.Add(profile.Id);
                }
            } else {
                // Without a profile the pad goes back to its default and the fighter's loader is
                // turned off; the callback runs at once.
                ResetCurrentPad();
                fighter.ToggleLoader(false);
                callback.AttemptInvoke();
            }
        }



        public void DisableOtherFighter() {
            // Reads the pool without advancing, so this activates and then hides the fighter the
            // next UpdateFighters will use; with a pool of two that is the one not currently
            // shown.
            GetNextFighter(false).SetActive(false);
        }

        private void SetPadTexture(int index, Texture tex) {
            m_Pads[index.Wrap(m_Pads)].material.mainTexture = tex;
        }

        /// <summary>
        /// A destination joins the two names with a hyphen, for example
        /// FighterManagementHud-DailyLeaderboardHud; every such path must exist, because GetPath
        /// returns null for unknown names.
        /// </summary>
        private void SetPathRotation(Quaternion rotation, string name, string destination = null) {
            if (destination != null) {
                name = name + "-" + destination;
            }

            GetPath(name).transform.localRotation = rotation;
        }

        private FighterController GetNextFighter(bool advanceIndex, Quaternion? rotation = null) {
            // Round-robin over the pool: with three fighters the counter runs 0, 1, 2, 0. The pool
            // root, the fighter and its own root are switched on every time, advancing or not.
            var nextIndex = (m_NextFighterIndex + 1) % m_ManagementFighters.Count;
            var fighter = m_ManagementFighters[m_NextFighterIndex];
            var managementRoot = m_ManagementRoots[m_NextFighterIndex];

            m_ManagementFighterRoot.SetActive(true);
            fighter.SetActive(true);
            managementRoot.SetActive(true);

            if (advanceIndex) {
                // rotation must be given whenever advanceIndex is true; Value on an empty nullable
                // throws InvalidOperationException.
                managementRoot.localRotation = rotation.Value;
                m_NextFighterIndex = nextIndex;
            }

            return fighter;
        }

        private string GetFighterCameraPath(TransitionDirection direction) {
            // Directions other than Forward and Backward give an empty path name.
            switch (direction) {
                case TransitionDirection.Forward:
                    return "NextFighter";

                case TransitionDirection.Backward:
                    return "PrevFighter";

                default:
                    return string.Empty;
            }
        }
    }

}
