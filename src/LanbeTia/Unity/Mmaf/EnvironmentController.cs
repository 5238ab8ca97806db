/*
 * Base for scene environment objects: Awake caches the Minigames, Fighters and Model children,
 * indexes every SplinePath under the object by its GameObject name and deletes a child named
 * Lighting, after which the lookups answer camera path, fighter, crowd and minigame requests by
 * name. Subclasses extend Awake and Initialise and react to OnScreenSwitched. FighterHolder wraps
 * one fighter root, resolving the requested fighters by name when built and switching the root on
 * whenever a fighter is read from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class EnvironmentController : MonoBehaviour {
        protected const int LoadFrames = 5;

        protected Transform m_MinigamesRoot;
        protected Transform m_FighterRoot;
        protected Transform m_ModelRoot;
        protected Transform m_Transform;

        private Dictionary<string, SplinePath> m_Paths;
        private GameObject m_Go;
        protected bool m_PlebsEnabled = true;

        public bool DisableMenOnLoad { get; set; }

        protected virtual void Awake() {
            m_Go = gameObject;
            m_Go.AddComponent<PersistentObject>();

            m_Transform = transform;
            m_MinigamesRoot = m_Transform.Find("Minigames");
            m_FighterRoot = m_Transform.Find("Fighters");
            m_ModelRoot = m_Transform.Find("Model");

            // Dictionary.Add throws ArgumentException if two spline paths share a name, so path
            // names under one environment must be unique.
            var paths = GetComponentsInChildren<SplinePath>().ToList();
            m_Paths = new Dictionary<string, SplinePath>();
            paths.ForEach(p => m_Paths.Add(p.name, p));

            var lighting = m_Transform.FindChild("Lighting");
            if (lighting != null) {
                Destroy(lighting.gameObject);
            }
        }

        /// <summary>
        /// The base has nothing to load and calls back at once; overrides pass it one Increment of
        /// a larger wait.
        /// </summary>
        public virtual void Initialise(Action callback) {
            callback.AttemptInvoke();
        }

        public void Destroy() {
            Destroy(m_Go);
        }

        public virtual void OnScreenSwitched(string from, string to) { }

        public void ResetCameraController(CameraPathController cameraController) {
            cameraController.ResetPaths(m_Paths);
        }

        public SplinePath GetPath(string name) {
            // Unknown names give null rather than throwing.
            return m_Paths.ContainsKey(name) ? m_Paths[name] : null;
        }

        public CombatFighterManager GetCombatCharacters() {
            return GetCombatCharacters("Combat");
        }

        public CombatFighterManager GetCombatCharacters(string name) {
            // The Fighters root is looked up again when the cached one is null.
            if (m_FighterRoot == null) {
                m_FighterRoot = m_Transform.Find("Fighters");
            }
            return m_FighterRoot.FindComponent<CombatFighterManager>(name);
        }

        public void TogglePleb(string root, bool state) {
            // Hiding is always allowed; showing happens only while m_PlebsEnabled is true. A
            // missing Plebs root or named group is skipped without error.
            if (!state || m_PlebsEnabled) {
                var plebRoot = m_FighterRoot.Find("Plebs");
                if (plebRoot != null) {
                    var plebs = plebRoot.Find(root);
                    if (plebs != null) {
                        plebs.SetActive(state);
                    }
                }
            }
        }

        public void ToggleAllPlebs(bool state) {
            if (!state || m_PlebsEnabled) {
                var plebRoot = m_FighterRoot.Find("Plebs");
                if (plebRoot != null) {
                    for (var i = 0; i < plebRoot.childCount; i++) {
                        plebRoot.GetChild(i).SetActive(state);
                    }
                }
            }
        }

        public FighterHolder FindFighters(string rootName, List<string> names) {
            var root = m_FighterRoot.Find(rootName);
            // Returns null when the root is missing; an empty name list still gives a holder
            // usable for Rotation and ToggleActive.
            return root != null ? new FighterHolder(root, names) : null;
        }

        public FighterController FindFighters(string rootName, string name) {
            var holder = FindFighters(rootName, new List<string> { name });
            // Reading through the holder's indexer also activates the fighter root.
            return holder != null ? holder[name] : null;
        }

        public FighterHolder FindFighters(string rootName) {
            return FindFighters(rootName, new List<string>());
        }

        public Transform GetMinigameRootForCurrentSession(MinigameSession minigame, Discipline disc) {
            if (minigame != null) {
                // The child name joins the discipline and the minigame type with a hyphen.
                return m_MinigamesRoot.FindChild(disc + "-" + minigame.Type);
            } else {
                return null;
            }
        }

        public static string GetSceneName(string controllerName) {
            // ArenaController maps to ArenaEnvironment; every occurrence of Controller in the name
            // is replaced.
            return controllerName.Replace("Controller", "Environment");
        }

        public Transform GetUiRoot() {
            return m_Transform.FindChild("Ui");
        }
    }

    public class FighterHolder {
        private Dictionary<string, FighterController> m_Fighters;
        private List<FighterController> m_AllFighters;
        private Transform m_Root;

        public FighterHolder(Transform root, List<string> names) {
            m_Fighters = new Dictionary<string, FighterController>();
            m_AllFighters = new List<FighterController>();

            // Each name must be unique: Dictionary.Add throws ArgumentException on a repeat.
            foreach (var name in names) {
                var fighter = root.FindComponent<FighterController>(name);
                m_Fighters.Add(name, fighter);
                m_AllFighters.Add(fighter);
            }

            m_Root = root;
        }

        public FighterController this[string name] {
            get {
                // Reading a fighter switches the whole root on first; an unknown name throws
                // KeyNotFoundException.
                ToggleActive(true);
                return m_Fighters[name];
            }
        }

        /// <summary>
        /// Uses the root's world rotation, not its local rotation.
        /// </summary>
        public Quaternion Rotation {
            get { return m_Root.rotation; }
            set { m_Root.rotation = value; }
        }

        public void ToggleActive(bool state) {
            if (m_Root != null) {
                m_Root.SetActive(state);
            }
        }

        public List<FighterController> GetAll() {
            ToggleActive(true);
            return m_AllFighters.Clone();
        }

        public Transform Find(string name) {
            return m_Root.FindChild(name);
        }
    }
}
