/*
 * Drives a 3D fighter model. Awake finds its silhouette placeholder, blob shadow, loader canvas
 * and equipper, and LoadAnimatorController fetches a runtime animator controller for an
 * AnimatorType from an asset bundle. SetEquipment has two paths. For new equipment it goes through
 * LoadEquipment, which shows the loader, loads the controller and hands it to the equipper. When
 * the state already matches it goes straight to OnEquipped. OnEquipped hides the silhouette,
 * adopts any new Animator, rebuilds bone attachment points and applies the default state. Update
 * spins the model about its vertical axis from a drag velocity that decays by friction each frame.
 */
using UnityEngine;

using BodyPartsDictionary = System.Collections.Generic.Dictionary<Locations, UnityEngine.Transform>;
using BodyPartsDictionaryPair = System.Collections.Generic.KeyValuePair<Locations, string>;

namespace LanbeTia.Unity.Mmaf
{
    public class FighterController : MonoBehaviour
    {
        /// <summary>
        /// Path prefix; LoadAnimatorController appends the folder from AnimatorFolders and the
        /// lowercased type name.
        /// </summary>
        protected const string AnimatorRoot = "animations/controllers/character/";
        /// <summary>
        /// Scales a drag delta in SetVelocity before it is divided by frame time.
        /// </summary>
        public const float RotateSpeed = 0.01f;
        /// <summary>
        /// Compared against the squared speed, so rotation stops below a speed of about 0.45.
        /// </summary>
        public const float Threshold = 0.2f;
        /// <summary>
        /// Fraction of the velocity removed every frame, regardless of frame time.
        /// </summary>
        public const float Friction = 0.1f;

        /// <summary>
        /// Gives each AnimatorType the folder segment used for both the bundle name and the asset
        /// path; a type absent here makes LoadAnimatorController throw KeyNotFoundException at the
        /// lookup.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<AnimatorType, string> AnimatorFolders =
            new System.Collections.Generic.Dictionary<AnimatorType, string>
        {
            { AnimatorType.Coach, "combat" },
            { AnimatorType.Combat, "combat" },
            { AnimatorType.TaleofTapes, "combat" },
            { AnimatorType.Referee, "combat" },
            { AnimatorType.RingGirl, "combat" },
            { AnimatorType.Announcer, "combat" },
            { AnimatorType.CommentatorTJ, "combat" },
            { AnimatorType.CommentatorJavier, "combat" },
            { AnimatorType.Cameraman, "combat" },

            { AnimatorType.MuayThaiTapToFill, "minigames" },
            { AnimatorType.MuayThaiGolfBar , "minigames" },
            { AnimatorType.KickboxingTapToFill, "minigames" },
            { AnimatorType.BoxingTapToFill, "minigames" },
            { AnimatorType.BoxingMatchColours, "minigames" },
            { AnimatorType.KickboxingSwingBarPlayer, "minigames" },
            { AnimatorType.KickboxingSwingBarOpponent, "minigames" },
            { AnimatorType.WrestlingGolfBarPlayer, "minigames" },
            { AnimatorType.WrestlingGolfBarOpponent, "minigames" },
            { AnimatorType.WrestlingDotToDotPlayer, "minigames" },
            { AnimatorType.WrestlingDotToDotOpponent, "minigames" },
            { AnimatorType.JuJitsuDotToDotPlayer, "minigames" },
            { AnimatorType.JuJitsuDotToDotOpponent, "minigames" },
            { AnimatorType.JuJitsuMatchColoursPlayer, "minigames" },
            { AnimatorType.JuJitsuMatchColoursOpponent, "minigames" },

            { AnimatorType.ScreenIdle, "general" },
            { AnimatorType.ShopIdle, "general" },
            { AnimatorType.Rewards, "general" },
            { AnimatorType.FighterCreationIdle, "general" },
            { AnimatorType.AchievementIdle, "general" },
            { AnimatorType.FighterPresetIdle, "general" },
            { AnimatorType.EquipmentReward, "general" },
            { AnimatorType.TrainVsCoach, "general" },
            { AnimatorType.TrainVsPlayer, "general" },
            { AnimatorType.CombatVsPlayer, "general" },
            { AnimatorType.CombatVsOpponent, "general" },
            { AnimatorType.Magazine, "general" },
            { AnimatorType.Dancing, "general" },
            { AnimatorType.VersusScreen, "general" },

            { AnimatorType.GroundPleb, "plebs" },
        };

        /// <summary>
        /// Bone names searched under the loaded animator by FindAttachmentPoints; a null entry such
        /// as Center maps to this object's parent transform instead.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Locations, string> BodyPartLocations =
            new System.Collections.Generic.Dictionary<Locations, string>
        {
            { Locations.LeftHand, "Bip001 L Hand" },
            { Locations.RightHand, "Bip001 R Hand" },

            { Locations.LeftKnee, "Bip001 L Calf" },
            { Locations.RightKnee, "Bip001 R Calf" },

            { Locations.LeftFoot, "Bip001 L Toe0" },
            { Locations.RightFoot, "Bip001 R Toe0" },

            { Locations.LeftElbow, "Bip001 L Forearm" },
            { Locations.RightElbow, "Bip001 R Forearm" },

            { Locations.Center, null },

            { Locations.Chest, "Bip001 Spine1" },

            { Locations.Neck, "Bip001 Neck" },

            { Locations.Hip, "Bip001 Pelvis" }
        };

        [SerializeField]
        protected AnimatorType m_ControllerType;

        [SerializeField]
        protected int m_DefaultState;

        /// <summary>
        /// Loading counts as finished once the silhouette placeholder is inactive, which OnEquipped
        /// sets; ToggleLoader turns it back on.
        /// </summary>
        public bool Loaded { get { return !m_Silhouette.activeInHierarchy; } }

        protected BodyPartsDictionary m_Attachments;
        protected System.Collections.Generic.Dictionary<string, UiEffect> m_Fx;

        protected ItemEquipper m_Equipper;
        protected Animator m_Animator;

        private Quaternion m_OriginalRotation;
        private Transform m_Transform;

        private Vector2 m_Velocity;

        private GameObject m_Silhouette;
        private GameObject m_BlobShadow;
        private Canvas m_Loader;


        /// <summary>
        /// Subclasses override this to pin the controller type; Awake copies it over the serialized
        /// m_ControllerType when it is not None.
        /// </summary>
        protected virtual AnimatorType ForcedAnimator { get { return AnimatorType.None; } }
        public BodyPartsDictionary Attachments { get { return m_Attachments; } }
        public Animator FighterAnimator { get { return m_Animator; } }

        protected virtual void Awake()
        {
            m_Transform = transform;
            // Saved so ResetRotatation can undo drag spins when the object is disabled.
            m_OriginalRotation = m_Transform.localRotation;
            m_Silhouette = m_Transform.FindGameObject("Silhouette");
            m_BlobShadow = m_Transform.FindGameObject("Blob");

            m_Equipper = GetComponentInChildren<ItemEquipper>();
            m_Loader = GetComponentInChildren<Canvas>();

            // The shadow stays hidden until OnEquipped shows it with the loaded model.
            if (m_BlobShadow != null)
            {
                m_BlobShadow.SetActive(false);
            }

            if (ForcedAnimator != AnimatorType.None)
            {
                m_ControllerType = ForcedAnimator;
            }

            // Without an equipper the model's own child Animator is used, and it is given a
            // controller only when none is assigned yet.
            if (m_Equipper == null)
            {
                m_Animator = GetComponentInChildren<Animator>();

                if (m_Animator != null
                    && m_Animator.runtimeAnimatorController == null)
                {
                    if (m_ControllerType == AnimatorType.None)
                    {
                        Debug.LogWarning("Animator type is none!\n", this);
                    }
                    else
                    {
                        LoadAnimatorController(m_ControllerType, (controller) =>
                        {
                            m_Animator.runtimeAnimatorController = controller;
                            m_Animator.applyRootMotion = false;

                            // A default state of 0 means none, so the animator keeps its entry
                            // state.
                            if (m_DefaultState != 0)
                            {
                                ResetAnimation();
                            }
                        });
                    }
                }
            }

            // Effects are keyed by GameObject name under the Effects child; two effects with the
            // same name make Dictionary.Add throw.
            m_Fx = new System.Collections.Generic.Dictionary<string, UiEffect>();
            var fx = m_Transform.FindComponents<UiEffect>("Effects");
            fx.ForEach((effect) => m_Fx.Add(effect.name, effect));
        }

        private void OnDisable()
        {
            ResetRotatation();
        }

        protected virtual void Update()
        {
            // Example: a velocity x of 10 turns the model 10 degrees, then 9, 8.1 and so on; about
            // 30 frames later x squared drops below 0.2 and the velocity is zeroed.
            var sqrMagnitude = m_Velocity.sqrMagnitude;
            if (sqrMagnitude < Threshold)
            {
                // Writes zero only when some motion is left, so an already stopped velocity is
                // left untouched.
                if (sqrMagnitude != 0f)
                {
                    m_Velocity = Vector2.zero;
                }
            }
            else
            {
                // The x component is applied directly as degrees per frame around local Y.
                m_Transform.Rotate(0f, -m_Velocity.x, 0f);
                m_Velocity -= m_Velocity * Friction;
            }
        }

        /// <summary>
        /// Shows the silhouette, which makes Loaded false, and sets the loader canvas to the given
        /// state; passing false also hides the equipper, leaving just the silhouette visible.
        /// </summary>
        public void ToggleLoader(bool state)
        {
            this.SetActive(true);
            m_Loader.SetActive(state);
            m_Silhouette.SetActive(true);

            if (!state)
            {
                m_Equipper.SetActive(false);
            }
        }

        /// <summary>
        /// Takes effect only on the next LoadEquipment; an already loaded controller is not
        /// replaced.
        /// </summary>
        public void SetAnimatorType(AnimatorType type)
        {
            m_ControllerType = type;
        }

        public virtual bool IsSameEquipment(CustomiseState state)
        {
            return m_Equipper.IsSameState(state);
        }

        /// <summary>
        /// When the equipper reports the same state, OnEquipped runs with a null animator. That
        /// keeps the current Animator and attachments but still hides the silhouette and invokes
        /// the callback.
        /// </summary>
        public void SetEquipment(CustomiseState equipment, System.Action callback)
        {
            this.SetActive(true);
            if (!IsSameEquipment(equipment))
            {
                LoadEquipment(equipment, callback);
            }
            else
            {
                OnEquipped(null, callback);
            }
        }

        public void StopEquipmentLoading()
        {
            // Cancels loads registered under the equipper as host, and does so only while the
            // silhouette is still showing.
            if (!Loaded)
            {
                Assets.StopLoadingByHost(m_Equipper);
            }
        }

        public virtual void ResetAnimation()
        {
            SetState(m_DefaultState);
        }

        /// <summary>
        /// Looks up an effect named FxCharacter followed by the enum name; when it is absent a
        /// warning is logged and the callback still runs so callers waiting on it continue.
        /// </summary>
        public void PlayEffect(CharacterFx type, System.Action callback = null)
        {
            string name = "FxCharacter" + type.ToString();

            if (m_Fx.ContainsKey(name))
            {
                m_Fx[name].Play(callback);
            }
            else
            {
                Debug.LogWarning("Couldn't find fx of type: " + name + "\n", this);
                callback.AttemptInvoke();
            }
        }

        public void SetVelocity(Vector2 deltaPos)
        {
            // Example: a delta of (20, 5) at 0.02 s per frame gives (20, 5) × 0.01 / 0.02 = (10,
            // 2.5). The y is then dropped, leaving 10 degrees per frame for Update.
            var direction = deltaPos * RotateSpeed;

            m_Velocity = direction / Time.deltaTime;
            m_Velocity.y = 0f;
        }

        public void StopRotation()
        {
            m_Velocity = Vector2.zero;
        }

        public void ResetRotatation()
        {
            m_Transform.localRotation = m_OriginalRotation;
        }

        public void SetState(int state)
        {
            // Calls made before an animator exists, or while this component is disabled, are
            // dropped rather than queued.
            if (m_Animator != null
                && isActiveAndEnabled)
            {
                m_Animator.SetInteger("State", state);
            }
        }

        public Transform GetAttachPoint(Locations location)
        {
            // Falls back to this object's transform when attachments are not built yet or the bone
            // was not found.
            if (m_Attachments != null
                && m_Attachments.ContainsKey(location)
                && m_Attachments[location] != null)
            {
                return m_Attachments[location];
            }

            return transform;
        }

        protected virtual void LoadEquipment(CustomiseState equipment, System.Action callback)
        {
            // Shows the loader before the controller and equipment load; OnEquipped runs later
            // from the equipper's callback with the Animator it produces.
            ToggleLoader(true);

            m_Equipper.SetLayer(m_Equipper.gameObject.layer);
            m_Equipper.SetActive(true);

            LoadAnimatorController(m_ControllerType, (controller) =>
            {
                m_Equipper.Equip(controller, equipment, (animator) =>
                {
                    OnEquipped(animator, callback);
                });
            });
        }

        private void OnEquipped(Animator newAnimator, System.Action callback)
        {
            m_Equipper.SetLayer(gameObject.layer);
            m_Equipper.SetActive(true);
            m_Silhouette.SetActive(false);

            if (m_BlobShadow != null)
            {
                m_BlobShadow.SetActive(true);
            }

            if (newAnimator != null)
            {
                m_Animator = newAnimator;
                m_Animator.applyRootMotion = false;
                // Rebind refreshes the animator's bindings to the newly equipped hierarchy before
                // bones are searched under it.
                m_Animator.Rebind();
                FindAttachmentPoints();
            }

            if (m_DefaultState != 0)
            {
                ResetAnimation();
            }

            callback.AttemptInvoke();
        }

        protected void FindAttachmentPoints()
        {
            if (m_Animator != null)
            {
                // The map is rebuilt from scratch on each call, so entries from a previous model
                // never linger; null results are skipped later by GetAttachPoint.
                m_Attachments = new BodyPartsDictionary();
                foreach (BodyPartsDictionaryPair pair in BodyPartLocations)
                {
                    if (!string.IsNullOrEmpty(pair.Value))
                    {
                        m_Attachments.Add(pair.Key, m_Animator.transform.Search(pair.Value));
                    }
                    else
                    {
                        m_Attachments.Add(pair.Key, transform.parent);
                    }
                }
            }
        }

        public static void LoadAnimatorController(AnimatorType type, System.Action<RuntimeAnimatorController> callback)
        {
            // None short-circuits with a null controller rather than failing on the folder lookup.
            if (type == AnimatorType.None)
            {
                callback(null);
                return;
            }

            // Example: Dancing gives bundle animations/general and asset
            // animations/controllers/character/general/dancing.controller.
            string path = AnimatorFolders[type];
            string assetName = type.ToString().ToLower();
            string bundle = "animations/" + path;
            string folder = AnimatorRoot + path + "/" + assetName + ".controller";

            Assets.LoadAsset<RuntimeAnimatorController>(Game.Instance, bundle, folder, callback, true);
        }
    }
}
