/*
 * Base for crowd figures. Awake finds a child Animator, and Load fetches the runtime controller
 * named after the serialized pleb type from the plebs bundle. Initialise, empty here, is where
 * subclasses start their animation. Loaded turns true once a controller is assigned.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class PlebController : MonoBehaviour
    {
        private const string PathType = "plebs";
        private const string Bundle = "animations/plebs";

        private enum PlebType
        {
            BagPleb,
            WrestlingPleb,
            FocusPleb,
            GroundPleb,
            IdlePleb,
            RunningPleb
        }

        [SerializeField]
        private PlebType m_Type;
        protected Animator m_Animator;

        public bool Loaded
        {
            get
            {
                if (m_Animator != null && m_Animator.runtimeAnimatorController != null)
                {
                    return true;
                }

                return false;
            }
        }

        protected virtual void Awake()
        {
            m_Animator = GetComponentInChildren<Animator>();
        }

        /// <summary>
        /// Needs the Animator found in Awake; the callback runs after the controller is assigned.
        /// </summary>
        public void Load(System.Action callback)
        {
            LoadAnimatorController(controller =>
            {
                m_Animator.runtimeAnimatorController = controller;
                callback.AttemptInvoke();
            });
        }

        private void LoadAnimatorController(System.Action<RuntimeAnimatorController> callback)
        {
            // Example: BagPleb loads animations/controllers/character/plebs/bagpleb.controller.
            string assetName = m_Type.ToString().ToLower();
            string folder = "animations/controllers/character/" + PathType + "/" + assetName + ".controller";

            Assets.LoadAsset<RuntimeAnimatorController>(this, Bundle, folder, callback, true);
        }

        public virtual void Initialise(double value) { }
    }
}
