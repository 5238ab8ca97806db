/*
 * Base for background pleb characters. Awake grabs the child Animator. Load fetches the controller
 * named by the inspector PlebType from the plebs bundle, assigns it and then calls back. Loaded
 * reports whether a controller is assigned. Subclasses override Initialise to start their
 * animations from a shared integer.
 */
#region Using Statements
using System;
using UnityEngine;
#endregion

public class PlebController : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// The lower-cased name picks the controller file, so the members must match asset file names.
    /// </summary>
    private enum PlebType
    {
        BagPleb,
        WrestlingPleb,
        FocusPleb,
        GroundPleb,
    }
    #endregion

    #region Extra Variables
    private const string PathType = "plebs";

    private const string Bundle = "animations/plebs";
    #endregion

    #region Inspector Variables
    [SerializeField]
    private PlebType m_Type;
    #endregion

    #region Member Variables
    protected Animator m_Animator;
    #endregion

    #region Properties
    public bool Loaded
    {
        get
        {
            if (m_Animator != null && m_Animator.runtimeAnimatorController != null)
                return true;
            return false;
        }
    }
    #endregion

    #region Monobehaviour Functions
    protected virtual void Awake()
    {
        m_Animator = GetComponentInChildren<Animator>();
    }
    #endregion

    #region Library Functions
    public void Load(Action callback)
    {
        LoadAnimatorController((controller) =>
        {
            m_Animator.runtimeAnimatorController = controller;
            callback.AttemptInvoke();
        });
    }

    private void LoadAnimatorController(Action<RuntimeAnimatorController> callback)
    {
        // Example: FocusPleb gives "animations/controllers/character/plebs/focuspleb.controller".
        string type = m_Type.ToString().ToLower();

        string path = "animations/controllers/character/" + PathType + "/" + type + ".controller";

        Assets.LoadAsset<RuntimeAnimatorController>(this, Bundle, path, callback);
    }

    /// <summary>
    /// Does nothing by default; subclasses start their animations here.
    /// </summary>
    public virtual void Initialise(int value)
    {
    }
    #endregion
}
